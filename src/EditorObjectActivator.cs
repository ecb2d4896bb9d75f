/*
 * Keeps its game object active in debug builds and inactive in any other build.
 */
using UnityEngine;

public class EditorObjectActivator : MonoBehaviour
{
	void Awake()
	{
		if(Debug.isDebugBuild)
		{
			gameObject.SetActive(true);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
}
