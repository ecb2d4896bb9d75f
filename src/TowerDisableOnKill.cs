/*
 * When the parent UnitTarget starts dying, switches off the tower that last attacked it for 5
 * seconds with a control buff and shows a short effect from AttackPoint to that tower. OnEnable
 * re-arms it, so it fires at most once per enable.
 */
using UnityEngine;

public class TowerDisableOnKill : MonoBehaviour
{
    [SerializeField] Transform AttackPoint;

    UnitTarget myTarget;

    bool wasEnabled;

    const float disbaleDuration = 5;

    private void Start()
    {
        // Subscribes once in Start; the handler is never removed here.
        myTarget = GetComponentInParent<UnitTarget>();
        if (myTarget != null) {
            myTarget.DieStartEvent += AddDisableBuff;
        }
    }

    private void OnEnable()
    {
        wasEnabled = true;
    }

    private void AddDisableBuff(ITarget target) {
        if (!wasEnabled) {
            return;
        }
        // Cleared before the attacker checks, so a death without an attacking tower still uses up
        // this enable.
        wasEnabled = false;
        if (myTarget == null || myTarget.LastAttacker == null) {
            return;
        }
        TowerBase tB = myTarget?.LastAttacker?.GetComponentInParent<TowerBase>();
        if (tB == null) {
            return;
        }
        Buff mBuff = Buff.AddBuff(tB, tB, GetType(), disbaleDuration, 1, BuffTag.Control, false, false);
        if (mBuff != null) {
            EffectsVisualManager.Link.ShowShortDisable(AttackPoint.position, tB.GlobalPosition);
            tB.MyAI.SetTurnedOn(false);
            // Levelling up destroys the buff; OnEnd turns the tower's AI back on.
            tB.OnLevelUpEvent += (_) => {
                Destroy(mBuff);
            };
            mBuff.OnEnd += () => {
                tB.MyAI.SetTurnedOn(true);
            };
        }
    }
}
