/*
 * Lets a unit switch off an enemy tower's AI. When a tower enters the watcher's range and the
 * ability is ready, CheckTowers picks the nearest spawned, AI-enabled tower without a consumable
 * buff. It then almost freezes its own unit with a short control buff and raises Disable, passing
 * DisableTower as the callback that applies a 20-second control buff to the tower. After each use,
 * a 10-second cooldown coroutine re-arms the ability and rescans. OnEnable and OnDisable subscribe
 * to and unsubscribe from the watcher and stop any running cooldown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class TerranDisabler : MonoBehaviour
{
    [SerializeField] private SimpleWatcher Watcher = null;
    [SerializeField] private Transform AtackPoint = null;
    [SerializeField] private UnitBase unitBase = null;

    Coroutine reload;

    private const float DurationTime = 20;
    private const float CooldownTime = 10;
    private const float animTime = 2.5f;

    bool readyToDesable;

    private const float SlowPercentage = 0.0001f;

    Buff myAnimBuff;

    TowerBase tb;

    public event Action<TowerBase, Action<TowerBase>> Disable;

    private void OnEnable()
    {
        Watcher.UnitPassed += TowerPassed;
        // Re-enabling makes the ability ready again, even if a cooldown was cut short by
        // OnDisable.
        readyToDesable = true;
    }

    private void OnDisable()
    {
        Watcher.UnitPassed -= TowerPassed;
        if (reload != null)
        {
            StopCoroutine(reload);
        }
        reload = null;
    }

    IEnumerator CooldownCorotine()
    {
        yield return new WaitForSeconds(CooldownTime);
        readyToDesable = true;
        reload = null;
        CheckTowers();
    }

    private void CheckTowers()
    {
        if (Watcher.units != null && Watcher.units.Count != 0)
        {
            tb = null;
            float minDist = float.MaxValue;
            TowerBase newTb;
            foreach (IBaseControl item in Watcher.units)
            {
                // The cast used as a condition passes only for items that are towers.
                if (item as TowerBase)
                {
                    newTb = (TowerBase)item;
                    if (newTb != null && newTb.isSpawned && newTb.MyAI.Enabled && !TowerManager.HasConsumableBuff(newTb)
                        && Vector3.Distance(transform.position, newTb.Position) < minDist)
                    {
                        minDist = Vector3.Distance(transform.position, newTb.Position);
                        tb = newTb;
                    }
                }
            }
            // tb stays null when no candidate met the filters, and then nothing is used or cooled
            // down.
            if (tb != null && tb.isSpawned && tb.MyAI.Enabled && !TowerManager.HasConsumableBuff(tb))
            {
                // Slows its own unit for animTime: a speed of 3 becomes 0.0003, and OnEnd divides
                // by the same factor to restore it.
                myAnimBuff = Buff.AddBuff(unitBase.gameObject, null, GetType(), animTime, 1, BuffTag.Control, false, false);
                if (myAnimBuff != null)
                {
                    myAnimBuff.MyMovement.MoveSpeed *= SlowPercentage;
                    myAnimBuff.OnEnd += () => {
                        myAnimBuff.MyMovement.MoveSpeed /= SlowPercentage;
                    };
                }
                // The tower is disabled only if a subscriber calls the DisableTower callback it
                // receives; the ability is spent and the cooldown starts either way.
                Disable?.Invoke(tb, DisableTower);
                readyToDesable = false;
                reload = StartCoroutine(CooldownCorotine());
            }
        }
    }

    private void TowerPassed(IBaseControl ibc, bool passed)
    {
        if (!passed) {
            return;
        }
        if (ibc is TowerBase)
        {
            TowerBase newTb = (TowerBase)ibc;
            if (newTb == null || !readyToDesable)
            {
                return;
            }
            // CheckTowers resets tb and picks the nearest tower again, so the passing tower only
            // triggers the scan.
            tb = newTb;
            CheckTowers();
        }
    }

    private void DisableTower(TowerBase tb)
    {
        try
        {
            if (tb != null && GetType() != null)
            {
                // While the buff lasts, the tower's AI is off; OnEnd turns it back on, and a
                // level-up destroys the buff at once.
                Buff mBuff = Buff.AddBuff(tb, tb, this.GetType(), DurationTime, 1, BuffTag.Control, false, false);
                if (mBuff != null)
                {
                    tb.MyAI.SetTurnedOn(false);
                    tb.OnLevelUpEvent += (_) => {
                        DestroyImmediate(mBuff);
                    };
                    mBuff.OnEnd += () => {
                        tb.MyAI.SetTurnedOn(true);
                    };
                }
            }
        }
        catch (System.Exception ex)
        {
            // Exceptions are logged as warnings and not rethrown, so a failing disable does not
            // stop the caller.
            Debug.LogWarning(ex.ToString());
        }
    }
}
