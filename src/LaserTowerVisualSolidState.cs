/*
 * Extends the laser tower so that each attack also chains to nearby enemies. After the normal beam
 * setup, DoChainAttack finds up to countTarget other living, attackable targets within dist of the
 * main target. It asks the effects manager to draw an extra beam to each one, and the beam's
 * callback reports a hit at a factor of 0.5. Level-ups also read ChainAttack modules to set
 * countTarget.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class LaserTowerVisualSolidState : LaserTowerVisual
{
    [SerializeField]
    private float dist;
    private Collider[] hitColliders;
    private ITarget colliderTarget;
    private Action a;
    private int countTarget = 1;
    private List<ITarget> targets = new List<ITarget>();

    protected override void SetTowerData(TowerBase tb)
    {
        var saveSpeed = 0;

        foreach (var modPI in tb.comboMods)
        {
            var res = ScriptableObjectDatabase.GetModuleS(modPI.SpriteName, modPI.level);
            if (res is AttackSpeedUp speedUp)
            {
                saveSpeed += res.level;
            }

            if (!(res is ChainAttack speedUp2)) continue;
            // ChainAttack level 0 gives 1 extra target, level 3 gives 4, and level 5 or above
            // gives 6. When there are several ChainAttack modules, the last one read wins.
            countTarget = speedUp2.level > 5 ? 6 : 1 + speedUp2.level;
        }

        if (saveSpeed > 10)
        {
            saveSpeed = 10;
        }

        if (saveSpeed < 2)
        {
            saveSpeed = 2;
        }

        tb.MyAttackers[0].Damage += tb.MyAttackers[0].BaseDamage * ((saveSpeed - 2) * 0.075f);
    }

    protected override void OnAttackEvent(IAttacker attacker, Vector3 point, ITarget target,
        Action<float, float, Vector3, ITarget> OnAttackConnected)
    {
        mTarget = target;
        shotDuration = attacker.AttackDelay;
        OnAttackConnected?.Invoke(shotDuration, 1, Vector3.zero, null);
        DoChainAttack((TowerBase)MyBase, target, dist, countTarget, OnAttackConnected);
        ActiveLaserStart.SetActive(true);
        ActiveLaserEnd.SetActive(true);
        lineRender.gameObject.SetActive(true);
    }

    private void DoChainAttack(TowerBase tB, ITarget target, float actualDistMax, int count, Action<float, float, Vector3, ITarget> OnAttackConnected)
    {
        // The search is centred on the main target rather than the tower, with dist as its radius.
        hitColliders = Physics.OverlapSphere(target.GlobalPosition, actualDistMax, 512,
            QueryTriggerInteraction.Ignore);
        targets.Clear();
        foreach (var coll in hitColliders)
        {
            colliderTarget = coll.GetComponent<ITarget>();
            // Skips the main target, dead or unattackable targets, and repeats from several
            // colliders on the same target. Once count reaches zero nothing more is added, so the
            // order of the overlap results decides which targets are picked.
            if (colliderTarget != null && target != colliderTarget && colliderTarget.HP > 0 && !targets.Contains(colliderTarget) && colliderTarget.EnabledToAttack  && count > 0)
            {
                targets.Add(colliderTarget);
                count--;
            }
        }

        foreach (var nTarget in targets)
        {
            // Each closure captures its own nTarget and drops the hit if that target has died
            // before the extra beam connects.
            a = () =>
            {
                if (nTarget.HP <= 0) return;
                OnAttackConnected?.Invoke(0, 0.5f, Vector3.zero, nTarget);
            };

            EffectsVisualManager.Link.DrawAdditionalAttack(tB.MyElement, "LaserSolidState", a, target, 0f, nTarget);
        }
    }
}
