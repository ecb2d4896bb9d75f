/*
 * When a jump message's start and end transforms match this object's off-mesh link, spawns an
 * effect at the jumping unit's attack point and another there two frames later. GetLinkId gives
 * the MyId of the teleport at the link's end, or -1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class ProtosTeleport : MonoBehaviour
{
    public int MyId;
    public int DopId;
    public OffMeshLink link;

    private void Awake()
    {
        Messenger<Movement, Transform, Transform>.AddListener("evvent_if_movement_jump", Jump);
    }

    private void Jump(Movement movement, Transform startPos, Transform endPos)
    {
        // Every teleport receives every jump message, so only the one whose link endpoints are
        // exactly this pair reacts.
        if (link.startTransform != null && link.endTransform && startPos != null && endPos != null)
        {
            if (link.startTransform == startPos && link.endTransform == endPos)
            {
                var unit = movement.GetComponent<UnitTarget>();
                EffectsVisualManager.Link.SetMuzzle(
                    unit.AttackPoint.position, Quaternion.Euler(-90, 0, 0), TowerType.Volcano, ElementType.None, 2);

                try
                {
                    StartCoroutine(Arrival(unit));
                }
                catch (Exception e)
                {
                    Debug.LogWarning(e);
                }
            }
        }
    }

    private IEnumerator Arrival(UnitTarget target)
    {
        // Reads the attack point two frames later, after the unit has had those frames to move.
        // The check skips a unit destroyed in between.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        if (target != null)
        {
            EffectsVisualManager.Link.SetMuzzle(target.AttackPoint.position, Quaternion.Euler(-90, 0, 0), TowerType.Volcano,
                ElementType.None, 3);
        }
    }

    private void OnDestroy()
    {
        Messenger<Movement, Transform, Transform>.RemoveListener("evvent_if_movement_jump", Jump);
    }

    public int GetLinkId()
    {
        if (link != null && link.endTransform != null && link.endTransform.GetComponent<ProtosTeleport>() != null)
        {
            return link.endTransform.GetComponent<ProtosTeleport>().MyId;
        }
        return -1;
    }
}
