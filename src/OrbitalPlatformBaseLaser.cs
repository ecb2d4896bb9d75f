/// <summary>
/// After spawn, looks up each combo module and keeps two level totals: one for Mirror, Charge,
/// DamageFromEnergy and DamageHeatUp, and one for AttackSpeedUp. The first total raises the first
/// attacker's damage and the second raises its attack speed, each by (total − 2) × 7.5% of the base
/// value. Each bonus becomes a flat 60% once its total exceeds 9; for example, a total of 6 gives
/// +30%, and a total of 2 gives nothing.
/// </summary>
public class OrbitalPlatformBaseLaser : OrbitalPlatformBase
{
    public override void SpawnEnd()
    {
        base.SpawnEnd();
        int sum = 0;
        int sum2 = 0;
        foreach (var comboMod in comboMods)
        {
            var mod = ScriptableObjectDatabase.GetModuleS(comboMod.SpriteName, comboMod.level);

            if (mod is Mirror||
                mod is Charge||
                mod is DamageFromEnergy||
                mod is DamageHeatUp)
            {
                sum += mod.level;
            }

            if (mod is AttackSpeedUp)
            {
                sum2 += mod.level;
            }
        }

        if (sum > 9)
        {
            MyAttackers[0].Damage += MyAttackers[0].BaseDamage * 0.6f;
           
        }
        else
        {
            MyAttackers[0].Damage += MyAttackers[0].BaseDamage * ((sum - 2) * 0.075f);
        }
        if (sum2 > 9)
        {
            MyAttackers[0].AttackSpeed += MyAttackers[0].BaseAttackSpeed * 0.6f;
           
        }
        else
        {
            MyAttackers[0].AttackSpeed += MyAttackers[0].BaseAttackSpeed * ((sum2 - 2) * 0.075f);
        }

    }
}
