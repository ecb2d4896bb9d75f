/// <summary>
/// After spawn, sums the levels of the Mirror, Charge, DamageFromEnergy and DamageHeatUp combo
/// modules. It then raises the first attacker's damage by (sum − 4) × 7.5% of base damage, or by a
/// flat 120% once the sum exceeds 19. For example, sum 8 gives +30%, and a sum below 4 makes the
/// change negative.
/// </summary>
public class OrbitalPlatformBaseBlaster : OrbitalPlatformBase {
    public override void SpawnEnd()
    {
        base.SpawnEnd();
        int sum = 0;
        foreach (var comboMod in comboMods)
        {
            var mod = ScriptableObjectDatabase.GetModuleS(comboMod.SpriteName, comboMod.level);

            if (mod is Mirror ||
                mod is Charge ||
                mod is DamageFromEnergy ||
                mod is DamageHeatUp)
            {
                sum += mod.level;
            }
        }

        if (sum > 19)
        {
            MyAttackers[0].Damage += MyAttackers[0].BaseDamage * 1.2f;
        }
        else
        {
            MyAttackers[0].Damage += MyAttackers[0].BaseDamage * ((sum - 4) * 0.075f);
        }
    }
}
