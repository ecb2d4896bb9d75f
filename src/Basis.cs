using UnityEngine;

[CreateAssetMenu(fileName = "NewBasis", menuName = "Basis", order = 2)]
public class Basis : ScriptableObject
{
    //БАЗОВЫЕ НАСТРОЙКИ
    public string Name;
    public float BaseDamage;
    public float BaseAttackSpeed;
    public float BaseRange;
    public float BaseAOE;

    //global
    public int[] BaseTotalCost;
    //Значения, аддитивные на исходный параметр
    public float[] BaseDmgInc;
    public float[] BaseASInc;
    public float[] BaseRangeInc;

    /// <summary>
    /// The level indexes BaseDmgInc directly, so level 0 is the first entry.
    /// </summary>
    public float GetDamage(int level) //штука, чтобы не плодить классы
    {
        // Multiplies the base damage, although the field comment above calls these values
        // additive.
        return BaseDamage * BaseDmgInc[level];
    }
}
