/*
 * Unit stats for a unit that also keeps a list of child UnitStats.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewUnit Hydra", menuName = "UnitStats/HydraStats")]
public class HydraStats : UnitStats
{
    public List<UnitStats> childs = new List<UnitStats>();

    /// <summary>
    /// Passes the shared values to UnitStats.SetStats, then stores the children.
    /// </summary>
    public void SetStats(float MoveSpeed, float MaxHp, int Energy, ModelEnum model, Element MyElement, ArmorType UnitArmorType, int MaxShield, List<UnitStats> childs)
    {
        base.SetStats(MoveSpeed, MaxHp, Energy, model, MyElement, UnitArmorType, MaxShield);
        this.childs = new List<UnitStats>(childs); //важно копировать лист, потому что ListStateManager будет изменять инспектор без копирования
    }


}
