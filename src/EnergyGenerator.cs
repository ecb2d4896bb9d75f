/*
 * Keeps the player's energy total and reports it to the rest of the game through Messenger events.
 * Awake publishes the instance as Link and subscribes to unit deaths, wave starts, tower sales,
 * direct additions, start-energy setting and factor changes; OnDestroy removes the same listeners.
 * Gains from kills, sales and direct additions are multiplied by Factor, but wave bonuses are not.
 * Every change is followed by an energy_updated broadcast carrying the new total.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnergyGenerator : MonoBehaviour
{
    [SerializeField] private float _energy = 100;
    [SerializeField] public List<int> EnergyPerWave = new List<int>();
    private bool _energyBlock = false;
    private float Factor = 1;

    public bool EnergyBlock
    {
        get { return _energyBlock; }

        // Setting the block rebroadcasts the total so views can refresh. While the block is set,
        // CanBuy refuses every purchase.
        set
        {
            _energyBlock = value;
            UpdateEnergy();
        }
    }

    public float Energy
    {
        get { return _energy; }
        private set { _energy = value; }
    }

    /// <summary>
    /// Holds the last instance to run Awake; other components reach the generator through it.
    /// </summary>
    public static EnergyGenerator Link;

    private int waveLevel = 0;

    private void Awake()
    {
        Link = this;
        Messenger<IBaseInfo>.AddListener("Object_Die_Start", DieUnitEvent);
        Messenger<bool, int>.AddListener("force_avaleble_change", NewWaveStart);
        Messenger<TowerBase>.AddListener("tower_sale", TowerSale);
        Messenger<float>.AddListener("add_energy", AddEnergy);
        Messenger<int>.AddListener("set_start_energy", SetStartEnergy);
        Messenger<float>.AddListener("SetEnergyFactor", SetFactor);
    }

    /// <summary>
    /// Predicts energy after a number of waves as the current total plus EnergyPerWave entries 1 up
    /// to waves-1. With waves 3 it returns Energy + EnergyPerWave[1] + EnergyPerWave[2]; with waves
    /// 1 or less it returns Energy alone.
    /// </summary>
    public float GetAllEnergy(int waves)
    {
        float energy = Energy;

        for (int i = 1; i < waves; i++)
        {
            energy += EnergyPerWave[i];
        }

        return energy;
    }

    void SetFactor(float factor)
    {
        Factor = factor;
    }

    void AddEnergy(float fl)
    {
        AddEnergy(fl, true);
    }

    void SetStartEnergy(int energy)
    {
        Energy = energy;
        UpdateEnergy();
    }

    void TowerSale(TowerBase twBase)
    {
        if (twBase != null)
        {
            if (twBase.GetSellCost > 0)
            {
                EffectsVisualManager.Link.ShowRevenueForUnit(twBase.GlobalPosition, twBase.GetSellCost);
            }
            AddEnergy(twBase.GetSellCost);
        }
    }

    void NewWaveStart(bool isAvailiable, int level)
    {
        // waveLevel remembers the level after the highest one paid, so each level's bonus is
        // granted once. With level 2 the guard passes while waveLevel is below 3, and then
        // waveLevel becomes 3. Levels past the end of the list advance waveLevel without paying.
        if (isAvailiable && waveLevel < level + 1)
        {
            if (EnergyPerWave.Count > level)
            {
                AddEnergy(EnergyPerWave[level], false);
            }
            waveLevel = level + 1;
        }
    }

    private void DieUnitEvent(IBaseInfo baseInfo)
    {
        if (baseInfo == null) return;

        // Only UnitBase deaths pay energy; other dying objects are ignored.
        if (!(baseInfo is UnitBase)) return;

        var energy = (baseInfo as UnitBase).EnergyCollect;

        if (energy > 0)
        {
            EffectsVisualManager.Link.ShowRevenueForUnit(baseInfo.GlobalPosition, (baseInfo as UnitBase).EnergyCollect);
        }

        AddEnergy(energy);
    }

    /// <summary>
    /// With Factor 2, a kill worth 5 adds 10.
    /// </summary>
    void AddEnergy(float energy, bool useFactor = true)
    {
        Energy += useFactor ? energy * Factor : energy;
        UpdateEnergy(useFactor ? (energy * Factor) : (energy));
    }

    public bool CanBuy(float energy)
    {
        if (EnergyBlock) return false;

        if (Energy >= energy)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// With force set, the energy is deducted even when CanBuy fails, which can take the total
    /// below zero. The return value still reports the CanBuy result.
    /// </summary>
    public bool SpendEnergy(float energy, bool force = false)
    {
        var res = CanBuy(energy);

        if (res | force)
        {
            // EnergySpent carries the amount truncated to int, while the total is reduced by the
            // exact float.
            Messenger<int>.Broadcast("EnergySpent", (int)energy, MessengerMode.DONT_REQUIRE_LISTENER);
            Energy -= energy;
            UpdateEnergy(-1 * energy);
        }

        return res;
    }

    private void OnDestroy()
    {
        Messenger<IBaseInfo>.RemoveListener("Object_Die_Start", DieUnitEvent);
        Messenger<bool, int>.RemoveListener("force_avaleble_change", NewWaveStart);
        Messenger<TowerBase>.RemoveListener("tower_sale", TowerSale);
        Messenger<float>.RemoveListener("add_energy", AddEnergy);
        Messenger<int>.RemoveListener("set_start_energy", SetStartEnergy);
        Messenger<float>.RemoveListener("SetEnergyFactor", SetFactor);
    }

    void UpdateEnergy(float delta = 0)
    {
        Messenger<float>.Broadcast("energy_updated", Energy, MessengerMode.DONT_REQUIRE_LISTENER);
    }
}
