/*
 * Reuses the mortar visual with two changes. SetTowerData also grants attack speed from
 * AttackSpeedUp modules before it applies the same DamageUp table. OnAttackAligned only fires the
 * animator trigger. Level-up events reach this override through the LevelUp handler the base class
 * subscribes.
 */
using UnityEngine;

public class MortarV2TowerVisual : MortarTowerVisual
{
    #region Methods

    /// <summary>
    /// DamageUp levels add up across modules, but attackSpeedLvl takes the level of the last
    /// AttackSpeedUp module met, not a sum. Attack speed rises by a share of BaseAttackSpeed, so
    /// level 2 with a BaseAttackSpeed of 2 adds 0.15.
    /// </summary>
    protected override void SetTowerData (TowerBase tb)
    {
        var damageLvl = 0;
        var attackSpeedLvl = 0;
        foreach (var mod in tb.comboMods) {
            var modul = ScriptableObjectDatabase.GetModuleS (mod.SpriteName, mod.level);
            if (modul is DamageUp)
                damageLvl += modul.level;
            if (modul is AttackSpeedUp)
                attackSpeedLvl = modul.level;
        }

        // Levels 0 and 1 add nothing and levels above 5 fall to default and get the top 30 percent
        // bonus.
        switch (attackSpeedLvl) {
        case 5:
            tb.MyAttackers[0].AttackSpeed += tb.MyAttackers[0].BaseAttackSpeed * 30 * 0.01f;
            break;
        case 4:
            tb.MyAttackers[0].AttackSpeed += tb.MyAttackers[0].BaseAttackSpeed * 22.5f * 0.01f;
            break;
        case 3:
            tb.MyAttackers[0].AttackSpeed += tb.MyAttackers[0].BaseAttackSpeed * 15f * 0.01f;
            break;
        case 2:
            tb.MyAttackers[0].AttackSpeed += tb.MyAttackers[0].BaseAttackSpeed * 7.5f * 0.01f;
            break;
        case 1:
        case 0:
            break;
        default:
            tb.MyAttackers[0].AttackSpeed += tb.MyAttackers[0].BaseAttackSpeed * 30 * 0.01f;
            break;
        }

        // Same rows as the mortar table. A sum of 4 adds 7.5 percent of BaseDamage and grows
        // AOERange by 7.5 percent of itself, while 9 gives 30 percent damage and 22.5 percent
        // range.
        switch (damageLvl) {
        case 10:
            tb.MyAttackers[0].Damage    += tb.MyAttackers[0].BaseDamage * 30 * 0.01f;
            tb.MyAttackers[0].AOERange += tb.MyAttackers[0].AOERange * 30 * 0.01f;
            break;
        case 9:
            tb.MyAttackers[0].Damage    += tb.MyAttackers[0].BaseDamage * 30 * 0.01f;
            tb.MyAttackers[0].AOERange += tb.MyAttackers[0].AOERange * 22.5f * 0.01f;
            break;
        case 8:
            tb.MyAttackers[0].Damage    += tb.MyAttackers[0].BaseDamage * 22.5f * 0.01f;
            tb.MyAttackers[0].AOERange += tb.MyAttackers[0].AOERange * 22.5f * 0.01f;
            break;
        case 7:
            tb.MyAttackers[0].Damage    += tb.MyAttackers[0].BaseDamage * 22.5f * 0.01f;
            tb.MyAttackers[0].AOERange += tb.MyAttackers[0].AOERange * 15f * 0.01f;
            break;
        case 6:
            tb.MyAttackers[0].Damage    += tb.MyAttackers[0].BaseDamage * 15f * 0.01f;
            tb.MyAttackers[0].AOERange += tb.MyAttackers[0].AOERange * 15 * 0.01f;
            break;
        case 5:
            tb.MyAttackers[0].Damage    += tb.MyAttackers[0].BaseDamage * 15f * 0.01f;
            tb.MyAttackers[0].AOERange += tb.MyAttackers[0].AOERange * 7.5f * 0.01f;
            break;
        case 4:
            tb.MyAttackers[0].Damage    += tb.MyAttackers[0].BaseDamage * 7.5f * 0.01f;
            tb.MyAttackers[0].AOERange += tb.MyAttackers[0].AOERange * 7.5f * 0.01f;
            break;
        case 3:
            tb.MyAttackers[0].Damage    += tb.MyAttackers[0].BaseDamage * 7.5f * 0.01f;
            break;
        case 2:
            break;
        case 0:
        case 1:
            break;
        default:
            tb.MyAttackers[0].Damage    += tb.MyAttackers[0].BaseDamage * 30 * 0.01f;
            tb.MyAttackers[0].AOERange += tb.MyAttackers[0].AOERange * 30 * 0.01f;
            break;
        }
    }

    /// <summary>
    /// Shoot is not called here, so this method neither launches a projectile nor takes the
    /// callback that OnAttackEvent queued in OnAttackConnectedQueue.
    /// </summary>
    protected override void OnAttackAligned ()
    {
        MyAnimator.SetTrigger(AttackTrigger);
    }

    #endregion
}
