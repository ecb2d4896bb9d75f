using UnityEngine;
using System.Xml.Serialization;

public class StaticAssetManager : MonoBehaviour {

	// Use this for initialization
	void Start () 
    {
	}
	
	// Update is called once per frame
	void Update () {
		
	}



}
