/*
 * Caches the NavMeshLink on this GameObject in Awake; Update only checks that one was found.
 */
using UnityEngine;
using UnityEngine.AI;

public class TestnavMeshLink : MonoBehaviour
{
    private NavMeshLink link;

    private void Awake()
    {
        link = GetComponent<NavMeshLink>();
    }

    private void Update()
    {
        if (link == null)
        {
            return;
        }
    }
}
