using UnityEngine;

/// <summary>
/// Stats of one kind of enemy unit, read by UnitBase.Init when a unit is spawned.
/// </summary>
[CreateAssetMenu(fileName = "NewUnit", menuName = "UnitStats/UnitStats")]
public class UnitStats : ScriptableObject
{
    public float MoveSpeed;
    public float MaxHp;
    [Tooltip("Энергия за убийство юнита")]
    public int Energy;
    public ModelEnum model;
    [Tooltip("Уровень модели")]
    public int Level;
    public Element MyElement;
    public ArmorType UnitArmorType;
    [Tooltip("Число зарядов щита")]
    public int MaxShield;
    [Tooltip("Сколько душ юнит может унести")]
    public int MaxSoulCount = 1;
    [Tooltip("Время появления юнита, секунды")]
    public float TimeTospawn;

    /// <summary>
    /// A unit with shield charges starts with all of them.
    /// </summary>
    public bool HasShield => MaxShield > 0;

    public void SetStats(float MoveSpeed, float MaxHp, int Energy, ModelEnum model, Element MyElement, ArmorType UnitArmorType, int MaxShield)
    {
        this.MoveSpeed = MoveSpeed;
        this.MaxHp = MaxHp;
        this.Energy = Energy;
        this.model = model;
        this.MyElement = MyElement;
        this.UnitArmorType = UnitArmorType;
        this.MaxShield = MaxShield;
    }
}
