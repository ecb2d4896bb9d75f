/*
 * An empty MonoBehaviour that declares no fields or methods and adds no behavior.
 */
using UnityEngine;

public class AutoLinkFinder : MonoBehaviour
{
	
}
