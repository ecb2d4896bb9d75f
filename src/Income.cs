/*
 * Bonus module that makes a tower produce energy over time. The rate is a share of the tower's
 * level-up cost, and other Income modules raise it. The returned delegate adds energy every tower
 * update. Func is a separate quartic formula scaled by a total cost.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Income_1", menuName = "Mode/BaseBonus/Income", order = 3)]
public class Income : BaseBonusModule
{
    [Tooltip("Коэффициент инкама = 1/IncomeTime")]
    [ReadOnly]
    public float IncomeVal;

    [Tooltip("Коэффициент инкама (приблизительно равен процентному увеличению стоимости вышки)")]
    public float IncomeTime;

    //Коэффициенты функции для total
    private const float _a = 0.0013f;
    private const float _b = -0.0394f;
    private const float _c = 0.4254f;
    private const float _d = -1.802f;
    private const float _e = 3.2157f;
    private const short LT = 150;

    internal override Action<TowerBase> CalculateEffects(ModulePrototypeInterLayer[] modules, out List<string> desc, out List<MTrine<Type, Type, bool>> modRelationships)
    {
        modRelationships = new List<MTrine<Type, Type, bool>>();

        bool isSelf = false;
        desc = new List<string>();
        float actualIncome = IncomeVal;
        string preString = string.Empty;
        int ModLevelsSum = 0;

        for (int i = 0; i < modules.Length; i++)
        {
            if (!isSelf && modules[i].GetType() == GetType())
            {
                isSelf = true;
                continue;
            }

            var module = modules[i];
            if (modules[i].module is Mirror)
            {
                int v = (modules[i].module as Mirror).GetMirrorValue(modules, i);
                if (v != -1)
                {
                    module = modules[v];
                }
            }

            if(module.module is Income)
            {
                // Other copies add SelfStackPercent of their IncomeVal to the rate.
                actualIncome += (module.module as Income).IncomeVal * SelfStackPercent;
            }

            LevelUp.MakeDescStringForMe(module, ref ModLevelsSum, ref preString);
        }

        return delegate (TowerBase tB)
        {
            // The per-second rate is fixed when the effect is applied: level-up cost 100,
            // AddOnCost 1 and a rate of 0.05 give 5 energy per second.
            float income = tB.BaseLevelUpCost * AddOnCost * actualIncome;

            tB.OnUpdateTower += delegate (TowerBase tB2) 
            {
                // Multiplying by Time.deltaTime spreads the rate over frames, so income does not
                // depend on frame rate.
                tB2.Energy += income * Time.deltaTime;
            }; 
        };
    }

    /// <summary>
    /// IncomeTime 20 gives IncomeVal 0.05, and IncomeTime 0 gives infinity in float arithmetic.
    /// </summary>
    private void OnValidate()
    {
        IncomeVal = 1 / IncomeTime;
    }

    /// <summary>
    /// At fL 1 the polynomial comes to 0.0013 - 0.0394 + 0.4254 - 1.802 + 3.2157 = 1.801, so the
    /// result is TotalCost * 1.801.
    /// </summary>
    public float Func(float TotalCost, float fL)
    {
        return TotalCost * (Mathf.Pow(fL, 4) * _a + Mathf.Pow(fL, 3) * _b + fL * fL * _c + fL * _d + _e);
    }
}
