/*
 * Destroys its own GameObject a set number of seconds after Start.
 */
using UnityEngine;

public class DESTROYObject : MonoBehaviour {

	public float seconds;

	void Start () 
	
	{

		Destroy (gameObject, seconds);

	}

}
