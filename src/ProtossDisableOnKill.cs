/*
 * When the watched unit starts dying, shuts down the tower that last attacked it for ten seconds
 * with a Control buff. It acts at most once per enable. It skips unspawned units, missing or
 * unspawned towers, towers whose AI is already off and towers holding a consumable buff. While the
 * buff lasts the tower's AI is off. A level-up destroys the buff, and the buff's end turns the AI
 * back on.
 */
using System;
using I2.Loc;
using UnityEngine;

public class ProtossDisableOnKill:MonoBehaviour
{
    [SerializeField] UnitTarget myTarget;
    [SerializeField] private Transform AttackPoint;
    const float disbaleDuration = 10f;

    private bool wasEnabled;


    private void Start()
    {
        if (myTarget != null)
        {
            myTarget.DieStartEvent += AddDisableBuff;
        }
    }
    private void OnEnable()
    {
        wasEnabled = true;
    }
    private void OnDestroy()
    {
        if (myTarget != null)
        {
            myTarget.DieStartEvent -= AddDisableBuff;
        }
    }
    void AddDisableBuff(ITarget target)
    {
        if (!wasEnabled)
            return;
        // The flag is cleared before the remaining checks, so a death that fails them still uses
        // up this enable.
        this.wasEnabled = false;
        if (myTarget == null)
           
        {
            return;
        }

        if (myTarget.LastAttacker == null|| myTarget.GetComponent<UnitBase>().Unspawned)
        {
           
            return;
        }
        

        var tB = myTarget?.LastAttacker?.GetComponentInParent<TowerBase>();
        if (tB == null||!tB.isSpawned|| !tB.MyAI.Enabled||TowerManager.HasConsumableBuff(tB))
        {
            return;
        }
        Buff mBuff = Buff.AddBuff(tB, tB, this.GetType(),disbaleDuration,1, BuffTag.Control);
        if (mBuff != null)
        {
            EffectsVisualManager.Link.ShowShortDisable(AttackPoint.position, tB.GlobalPosition);
            tB.MyAI.SetTurnedOn(false);
            tB.OnLevelUpEvent += b => { UnityEngine.Object.Destroy(mBuff); };
            mBuff.OnEnd += delegate
            {
                tB.MyAI.SetTurnedOn(true);
            };
        }

    }
    
}
