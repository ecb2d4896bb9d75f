/*
 * Duplicates a unit when it jumps across the first off-mesh link. A listener on the jump event
 * checks the link ends and spawns a copy at the end of the second link with the same stats, wave,
 * HP and shield. It then plays a muzzle effect at the original and, two frames later, effects at
 * both units. GetLinkId reads the teleport id at a link's end and returns -1 when any part of that
 * chain is missing.
 */
using UnityEngine;
using UnityEngine.AI;

public class TpDublicator : MonoBehaviour
{
    public int MyId;
    public OffMeshLink[] link;
    public int DopId1 = -1;
    public int DopId2 = -1;
    UnitTarget target;

    public int GetLinkId(int index)
    {
        // For example, with two links GetLinkId(2) returns -1 instead of indexing past the array.
        if (link == null || link.Length <= index || link[index] == null || link[index].endTransform == null ||
            link[index].endTransform.GetComponent<ProtosTeleport>() == null) return -1;
        return link[index].endTransform.GetComponent<ProtosTeleport>().MyId;
    }

    private void Awake()
    {
        Messenger<Movement, Transform, Transform>.AddListener("evvent_if_movement_jump", Jump);
    }

    void Jump(Movement movement, Transform startPos, Transform endPos)
    {
        // Every TpDublicator receives every jump, so matching both transforms keeps only jumps
        // along this object's first link.
        if (link[0].startTransform != null && link[0].endTransform &&
            startPos != null && endPos != null &&
            movement != null && startPos == link[0].startTransform && endPos == link[0].endTransform)
        {
            // A unit with no IBaseControl, no target or no HP left is not duplicated.
            var baseControl = (UnitBase)movement.GetComponent<IBaseControl>();

            if (baseControl == null)
            {
                return;
            }

            if (baseControl.myTarget == null)
            {
                return;
            }

            if (baseControl.HP <= 0)
            {
                return;
            }

            var unitDopBase = UnitPoolSpawner.Link.SpawnUnitInPosition(baseControl.GetStats, baseControl.WaveNum, null, 0,
                link[1].endTransform.position, baseControl.IsExitMove, true, true);

            unitDopBase.myTarget.HP = baseControl.HP;
            target = (UnitTarget) baseControl.myTarget;
            if (target != null && target.HasShield)
            {
                unitDopBase.myTarget.AddShield(target.ShieldCount);
            }

            // The copy plays the damage animation only when the original is below full HP and the
            // copy's visual is a UnitVisual.
            if (baseControl.HP < baseControl.MaxHP)
            {
                if (unitDopBase.myTarget.MyUnitVisual is UnitVisual)
                {
                    ((UnitVisual)unitDopBase.myTarget.MyUnitVisual).DamageAnimation();
                }
            }

            EffectsVisualManager.Link.SetMuzzle(target.AttackPoint.position, Quaternion.Euler(-90, 0, 0), TowerType.Volcano, ElementType.None, 0);

            try
            {
                StartCoroutine(Arrival(target));
                StartCoroutine(Arrival(unitDopBase.myTarget as UnitTarget));
            }
            catch (System.Exception e)
            {
                Debug.LogWarning(e);
            }
        }
    }

    System.Collections.IEnumerator Arrival(UnitTarget target)
    {
        // Two end-of-frame waits make this effect follow the first muzzle effect by two frames.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        if (target != null)
        {
            EffectsVisualManager.Link.SetMuzzle(target.AttackPoint.position, Quaternion.Euler(-90, 0, 0), TowerType.Volcano, ElementType.None, 1);
        }
    }

    private void OnDestroy()
    {
        Messenger<Movement, Transform, Transform>.RemoveListener("evvent_if_movement_jump", Jump);
    }

    void OnTriggerEnter(Collider other)
    {

    }
}
