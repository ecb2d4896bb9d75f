/*
 * Finds the most damaged living unit, other than its own base, among the units the watcher
 * reports, and raises Ready so that a later HealUnit call restores that unit to full HP.
 * FixedUpdate scans only while the parent object is active, the cooldown has run out and the AI is
 * enabled. RadyToHeal starts a CDDuration cooldown before it signals.
 */
using System;
using UnityEngine;

public class TeranHealer : MonoBehaviour
{
    [SerializeField] SimpleWatcher watcher = null;
    [SerializeField] private UnitBase myBase = null;

    [NonSerialized] public UnitBase targetToHeal = null;

    public float CDDuration = 5;

    public Action Ready;

    float hpFactor;

    float tmpTime;
    bool CanHeal {
        get
        {
            // tmpTime starts at 0, so healing is available from the first frame.
            return Time.time > tmpTime;
        }
    }

    private void FixedUpdate()
    {
        if (gameObject.transform.parent.gameObject.activeInHierarchy && CanHeal && myBase.MyAI.Enabled) {
            targetToHeal = null;
            hpFactor = 1;
            foreach (IBaseControl item in watcher.units) {
                // Picks the lowest HP ratio below the running minimum; for example 30/120 = 0.25
                // beats the starting 1. Units at 0 HP are skipped.
                if (item is UnitBase && item as UnitBase != myBase && item.HP / item.MaxHP < hpFactor && item.HP > 0) {
                    hpFactor = item.HP / item.MaxHP;
                    targetToHeal = item as UnitBase;
                }
            }
            if (hpFactor < 1) {
                RadyToHeal();
            }
        }
    }

    void RadyToHeal() {
        tmpTime = Time.time + CDDuration;
        if (targetToHeal == null) {
            return;
        }
        Ready?.Invoke();
    }

    public void HealUnit() {
        if (targetToHeal == null || !myBase.MyAI.Enabled || !gameObject.transform.parent.gameObject.activeInHierarchy) {
            return;
        }
        // Missing HP is recomputed at call time and applied as negative damage; for example MaxHP
        // 100 and HP 40 gives TakeDamage(-60).
        targetToHeal.TakeDamage(-1 * (targetToHeal.MaxHP - targetToHeal.HP), DamageType.FIX_DAMAGE);
    }
}
