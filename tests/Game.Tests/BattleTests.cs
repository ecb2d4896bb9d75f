using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The battle's jobs on mission 1 as the host starts it, then the rules they rest on.</summary>
public class BattleTests
{
    static List<TowerBase> built = new List<TowerBase>();

    /// <summary>The first run's battle (mission 1), its curtain open; towers built are listed.</summary>
    static void StartBattle()
    {
        TestKit.Start();
        built = new List<TowerBase>();
        Messenger<TowerBase, bool>.AddListener("TowerBuild", (t, b) => built.Add(t));
        Engine.Run(5);
    }

    /// <summary>What the player does: tap a plot, then the card of the first tower.</summary>
    static void Build(string plot)
    {
        GameObject.Find(plot).SendMessage("OnClick");
        Object.FindObjectOfType<TowerCreator>().OnTowerViewClick("Prototype_0");
    }

    [Fact]
    public void J5_TowerIsBuiltOnThePlotForItsEnergyAndNotWithoutIt()
    {
        StartBattle();
        float energy = EnergyGenerator.Link.Energy;
        Build("DropArea_3");
        Assert.Single(built);
        Assert.Equal(GameObject.Find("DropArea_3").transform.position, built[0].transform.position);
        Assert.Equal(energy - built[0].BuildCost, EnergyGenerator.Link.Energy);
        Assert.False(GameObject.Find("DropArea_3").GetComponent<DropArea>().Availiable);

        EnergyGenerator.Link.SpendEnergy(EnergyGenerator.Link.Energy - 1, false);
        Build("DropArea_4");
        Assert.Single(built);
        Assert.Equal(1, EnergyGenerator.Link.Energy);
    }
}
