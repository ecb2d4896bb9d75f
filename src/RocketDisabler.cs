/*
 * Switches off the AI of spawned towers whose basis name contains Rocket while they are listed by
 * the watcher. OnEnable hooks the watcher's UnitPassed event so a tower is disabled as soon as it
 * enters. FixedUpdate renews the disable every physics step for every listed tower. Each disable
 * is a buff lasting one and a half fixed steps, so the tower turns back on shortly after renewal
 * stops.
 */
using UnityEngine;

public class RocketDisabler:MonoBehaviour
{
    [SerializeField]
    private SimpleWatcher watcher;
    [SerializeField]
    public GameObject attackPoint;
    private float colliderRadius;
    private float actualDuration = 0.3f;

    private void FixedUpdate()
    {
        foreach (var bc in watcher.units)
        {
            if (bc is TowerBase && (bc as TowerBase).isSpawned)
            {
                AddDisableBuff((TowerBase)bc);
            }
        }
    }

    void AddDisableBuff(TowerBase tB)
    {
        if (tB != null)
        {
            if (!tB.MyPrototype.MyBasis.Name.Contains("Rocket"))
            {
                return;
            }
        }

        EffectsVisualManager.Link.AddRocketDisableVisual(this, tB, this.colliderRadius);

        // Lasting 1.5 fixed steps, the buff outlives the gap until the next FixedUpdate renewal.
        var mBuff = Buff.AddBuff(tB, tB, GetType(), Time.fixedDeltaTime * 1.5f, 1, BuffTag.Control, false, false);
        if (mBuff != null)
        {
            tB.MyAI.SetTurnedOn(false);
            // A level-up while the buff exists destroys the buff.
            tB.OnLevelUpEvent += ((TowerBase _) =>
            {
                Destroy(mBuff);
            });

            // When the buff ends, the AI is turned back on and the visual is removed.
            mBuff.OnEnd += () =>
            {
                tB.MyAI.SetTurnedOn(true);
                            EffectsVisualManager.Link.RemoveRocketDisableVisual(this, tB);
            };
        }
    }

    private void OnEnable()
    {
        // The watcher's collider is cast to CapsuleCollider, and its radius sizes the disable
        // visual.
        this.colliderRadius = (this.watcher.MyCollider as CapsuleCollider).radius;

        watcher.UnitPassed += (bc, passed) =>
        {
            if (passed && bc is TowerBase && (bc as TowerBase).isSpawned)
            {
                AddDisableBuff((TowerBase)bc);
            }
        };
    }

    private void OnDisable()
    {
        // Clearing empties the watcher's list and drops every UnitPassed handler, including the
        // one added in OnEnable, so re-enabling does not leave a second handler.
        watcher.Clear();
    }
}
