/*
 * Basis with a second set of base damage, attack speed, range and area values.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewDualBasis", menuName = "DualBasis", order = 2)]
public class DualBasis : Basis
{
    //Вторичные значения
    public float SecondaryBaseDamage;
    public float SecondaryBaseAttackSpeed;
    public float SecondaryBaseRange;
    public float SecondaryBaseAOE;
}
