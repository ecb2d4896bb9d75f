/*
 * Handles a tower that launches a salvo of rockets. Each attack collects attackable units near the
 * target and then launches rocketNum pooled rockets, one per frame plus a delay. The rockets are
 * spread over the found units in turn. Update keeps the tower's turret turned horizontally toward
 * the current target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RocketTowerVisual : TowerVisual
{

    [SerializeField] private GameObject rocketPrefab;
    [SerializeField] private int rocketNum = 6;
    [SerializeField] private float delayBetweenRockets;
    /// <summary>
    /// Rockets are reused once their isFree flag is set, and new ones are only created when none
    /// are free.
    /// </summary>
    private List<RocketTowerProjectile> rocketsPull = new List<RocketTowerProjectile>();
    public GameObject[] RoketsStartPoints;

    Vector3 posTmp;

    const float Radius = 10f;

    protected override void OnAttackEvent(IAttacker attacker, Vector3 point, ITarget target, System.Action<float, float, Vector3, ITarget> OnAttackConnected) {
        mTarget = target;
        Messenger<string,float>.Broadcast("Play_sound", "plane_red_explo", 0.1f);
        StartCoroutine(ShowShoot(attacker, target, OnAttackConnected));
    }

    protected override IEnumerator ShowShoot(IAttacker attacker, ITarget target, System.Action<float, float, Vector3, ITarget> OnAttackConnected)
    {
        drawShoot = true;
        // Searches layer 9 colliders within Radius of the target, ignoring triggers.
        var span = Physics.OverlapSphere(target.GlobalPosition, Radius, 1 << 9, QueryTriggerInteraction.Ignore);
        List<ITarget> targets = new List<ITarget>();
        foreach (var item in span)
        {
            var otarget = item.GetComponent<ITarget>();
            if (otarget != null && attacker.CanPossiblyAttack(otarget, false))
            {
                targets.Add(otarget);
            }
        }
        // If no unit nearby can be attacked, no rockets are launched.
        if (targets.Count == 0)
        {
            yield break;
        }
        for (int i = 0; i < rocketNum; i++)
        {
            RocketTowerProjectile tmp = null;
            foreach (var rocket in rocketsPull)
            {
                if (rocket.isFree)
                {
                    tmp = rocket;
                    break;
                }
            }

            if (tmp == null)
            {
                tmp = NGUITools.AddChild(this.gameObject, rocketPrefab).GetComponent<RocketTowerProjectile>();
                rocketsPull.Add(tmp);
            }

            // Each rocket's callback reports a hit at that rocket's position with no target.
            tmp.SetAction(() => { OnAttackConnected.Invoke(0, 1f, tmp.transform.position, null); });
            yield return null;
            var tmpi = i;
            // Wraps the index around the target list: with 6 rockets and 4 targets, rockets 4 and
            // 5 go to targets 0 and 1.
            while(tmpi >= targets.Count){
                tmpi -= targets.Count;
            }
            // RoketsStartPoints needs at least rocketNum entries, one launch point per rocket.
            tmp.Init(targets[tmpi], myElement, RoketsStartPoints[i].transform);
            
            yield return new WaitForSeconds(delayBetweenRockets);
        }
        
    }

    private void Update()
    {
        if (mTarget != null)
        {
            posTmp = mTarget.GlobalPosition;
            // Flattening to the turret's height limits the turn to yaw.
            posTmp.y = MoveTower.position.y;
            MoveTower.LookAt(posTmp, Vector3.up);
        }
    }
}
