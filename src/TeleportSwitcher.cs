/*
 * Cycles through off-mesh link teleports so that one is active at a time, switching every
 * timeBetweenSwitch seconds. Awake deactivates all links, then the coroutine starts from index 1
 * and wraps to 0.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;
using System.Collections.Generic;

public class TeleportSwitcher : MonoBehaviour
{
    [SerializeField]
    private OffMeshLink[] teleports;

    [SerializeField]
    private float timeBetweenSwitch;

    private OffMeshLink lastActive;
    private Coroutine switchCorotine;

    private void Awake()
    {
        foreach(OffMeshLink item in teleports)
        {
            item.activated = false;
        }
        // Needs at least one teleport. lastActive seeds the loop, so the first switch turns off
        // element 0, which is already off.
        lastActive = teleports[0];
        switchCorotine = StartCoroutine(SwitchToNext());
    }

    private IEnumerator SwitchToNext()
    {
        int currentIndex = 0;
        while(true)
        {
            // With 3 links the order is 1, 2, 0, 1 and so on. With one link, element 0 stays
            // active.
            currentIndex++;
            if(currentIndex >= teleports.Length)
            {
                currentIndex = 0;
            }

            lastActive.activated = false;
            lastActive = teleports[currentIndex];
            lastActive.activated = true;
            yield return new WaitForSeconds(timeBetweenSwitch);
        }
    }
}
