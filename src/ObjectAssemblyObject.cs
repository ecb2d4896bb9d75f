/*
 * Holds one object's assembly data and adds the ObjectASM resource prefab under its game object.
 */
using UnityEngine;

public class ObjectAssemblyObject : MonoBehaviour {

	public ObjectAssemblyInfo Info;

	public void AddObject()
	{
		NGUITools.AddChild (gameObject, Resources.Load ("ObjectASM") as GameObject);
	}

}
