/*
 * Drives the look of a plasma tower that fires three shots per attack. On each attack event it
 * turns the turret toward the target. When that turn finishes, a coroutine scatters three impact
 * points around the target and fires one projectile at each, with recoil tweens on the tower and
 * its moving parts. On level-up it raises or lowers the first attacker's speed and damage from the
 * levels of its combo modules.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class PlasmaV2TowerVisual : TowerVisual
{
    [SerializeField] private Transform[] attackPoints;
    /// <summary>
    /// Attack delay captured in OnAttackEvent; ShowShoot scales every tween and pause from it.
    /// </summary>
    private float cd;
    [SerializeField] private float projectileSpeed = 15f;
    [SerializeField] private float timeBetweenShoots = 0.4f;
    [SerializeField] private float randomize = 1f;
    [SerializeField] private Transform[] movingParts;
    
    private void Awake() {
        base.Awake();
        MyBase.OnLevelUpEvent += SpawnEndEvent;
    }
    private void OnDestroy() {
        base.OnDestroy();
        MyBase.OnLevelUpEvent -= SpawnEndEvent;
    }
    private void SpawnEndEvent(IBaseControl control) {
        var tower = control as TowerBase;
        if (tower != null)
        {
            SetTowerData(tower);
        }
    }
    private void SetTowerData(TowerBase tb)
    {
        int oldLevel = 0;
        int speedLevel = 0;
        
        // Sums module levels into two pools: AttackSpeedUp and LevelUp feed speed, DamageUp, Fear
        // and EnergyOnHit feed damage.
        foreach (var mod in tb.comboMods)
        {
            var modProt = ScriptableObjectDatabase.GetModuleS(mod.SpriteName, mod.level);
            if (modProt is AttackSpeedUp || modProt is LevelUp)
            {
                speedLevel += modProt.level;
            }
            if (modProt is DamageUp || modProt is Fear || modProt is EnergyOnHit)
            {
                oldLevel += modProt.level;
            }
            
        }
        // Each speed level above 2 adds 7.5% of base attack speed, and each level below 2 removes
        // it. For example, speedLevel 4 gives (4-2)*0.075 = +15% of BaseAttackSpeed, and 0 gives
        // -15%.
        tb.MyAttackers[0].AttackSpeed += tb.MyAttackers[0].BaseAttackSpeed * ((speedLevel - 2) * 0.075f);
        // Damage uses a baseline of 3: oldLevel 3 changes nothing, and oldLevel 5 adds (5-3)*0.075
        // = 15% of BaseDamage.
        tb.MyAttackers[0].Damage += tb.MyAttackers[0].BaseDamage * ((oldLevel - 3) * 0.075f);
    }
    protected override void OnAttackEvent(IAttacker attacker, Vector3 point, ITarget target, System.Action<float, float, Vector3, ITarget> OnAttackConnected) {
        mTarget = target;
        if (lookTweener != null && lookTweener.IsActive())
        {
            // Completing a turn still in progress fires its queued callbacks, so an earlier
            // pending volley starts before the new turn begins.
            lookTweener.Complete();
        }
        LookAt(target.AttackPoint.position, true);
        // With AttackDelay 1.2, cd/6 = 0.2, so recoil takes min(0.1, 0.2) = 0.1s and the return
        // takes min(0.3, 0.2) = 0.2s. The gap between shots is min(0.4, 1.2/4 = 0.3) = 0.3s.
        cd = attacker.AttackDelay;
        // The volley is hooked onto the tweener that LookAt leaves in lookTweener, so firing waits
        // until the turret faces the target.
        lookTweener.onComplete += () => StartCoroutine(ShowShoot(null, target, OnAttackConnected));
    }
    protected override IEnumerator ShowShoot(IAttacker attacker, ITarget target, System.Action<float, float, Vector3, ITarget> OnAttackConnected)
    {
        // Positions are built from mTarget, not the target parameter, and the attacker argument is
        // not read.
        if (mTarget != null) {
            var positions = new List<Vector3>();
            // The height is kept so that shots land at the attack point's height, not at the
            // height of the ground hit.
            var targetHeight = mTarget.AttackPoint.position.y;
            // Collects three points, using the layer 12 hit below each scattered point, or the
            // scattered point itself when the raycast finds nothing.
            while (positions.Count < 3)
            {
                // The offset lies within a circle of radius randomize in the XZ plane around the
                // target.
                var point = Random.insideUnitCircle * randomize;
                var potentialPos = new Vector3(point.x, 0, point.y) + mTarget.AttackPoint.position;
                // The ray starts 10 units above the point and reaches 20 units down, covering
                // heights from +10 to -10 around the attack point.
                if (Physics.Raycast(potentialPos + Vector3.up * 10, Vector3.down, out RaycastHit hit, 20, 1 << 12))
                {
                    positions.Add(hit.point);
                }
                else
                {
                    positions.Add(potentialPos);
                }
            }
            for (var i = 0; i < 3; i++)
            {
                // Only the yaw changes, because the aim point is flattened to the tower's own
                // height.
                MoveTower.LookAt(new Vector3(positions[i].x, MoveTower.position.y, positions[i].z), Vector3.up);
                // movingParts and attackPoints need at least three entries. The third part is
                // driven to 0.8 and then 1.5, the others to 0.4 and then 1.2.
                movingParts[i].DOLocalMoveZ(i == 2? 0.8f : 0.4f, Mathf.Min(0.1f, cd / 6)).OnComplete(() =>
                {
                    movingParts[i].DOLocalMoveZ(i == 2 ? 1.5f : 1.2f, Mathf.Min(0.3f, cd / 6));
                });
                Messenger<string,float>.Broadcast("Play_sound","mystic_explosion_small3", 0.9f);
                MoveTower.DOLocalMove(- MoveTower.forward * 0.1f, Mathf.Min(0.1f, cd / 6)).OnComplete(() =>
                {
                    MoveTower.DOLocalMove(Vector3.zero, Mathf.Min(0.3f, cd / 6));
                });
                var destPosition = new Vector3(positions[i].x, targetHeight, positions[i].z);
                EffectsVisualManager.Link.ShootProjectile(attackPoints[i].position, attackPoints[i].rotation,
                    destPosition, projectileSpeed,
                    () => { OnPlasmaHit(destPosition, OnAttackConnected); }, TowerType.Plasma, myElement);
                yield return new WaitForSeconds(Mathf.Min(timeBetweenShoots, cd / 4));
            }
        }
    }
    
    /// <summary>
    /// Reports the hit at the impact point with no target, then plays the impact effect there.
    /// </summary>
    private void OnPlasmaHit(Vector3 destPosition, System.Action<float, float, Vector3, ITarget> OnAttackConnected) {
        Messenger<string,float>.Broadcast("Play_sound","mystic_explosion_blackhole2", visibleStealth);
            OnAttackConnected.Invoke(0, 1f, destPosition, null);
            EffectsVisualManager.Link.SetImpact(destPosition, Quaternion.identity, TowerType.Plasma, myElement);
    }
}
