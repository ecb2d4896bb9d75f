using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The battle's jobs as the host starts them (mission 1, or mission 2 past its tutorial), then the rules they rest on.</summary>
public class BattleTests
{
    static List<TowerBase> built = new List<TowerBase>();

    static float Energy => EnergyGenerator.Link.Energy;

    /// <summary>The first run's battle (mission 1), its curtain open; towers built are listed.</summary>
    static void StartBattle()
    {
        TestKit.Start();
        ListBuilds();
        Engine.Run(5);
    }

    /// <summary>Mission 2 loaded as the map's mission button does (no tutorial), its curtain open; the second tower opened first if asked, its first slots fitted with the modules given.</summary>
    static void StartMission2(bool secondTower = false, params string[] secondTowerModules)
    {
        TestKit.Start();
        Engine.Run(4);
        if (secondTower) PlayerDataHolder.Link.UnlockPrototype(1);
        for (int i = 0; i < secondTowerModules.Length; i++) PlayerDataHolder.Link.SetModuleToPrototype(1, i, secondTowerModules[i]);
        DataHolder.Link.LoadMission(GameData.Missions[1]);
        ListBuilds();
        Engine.Run(4);
    }

    static void ListBuilds()
    {
        built = new List<TowerBase>();
        Messenger<TowerBase, bool>.AddListener("TowerBuild", (t, b) => built.Add(t));
    }

    /// <summary>What the player does: tap a plot, then the card of a tower (the first by default); the tower starts the next frame.</summary>
    static void Build(string plot, string prototype = "Prototype_0")
    {
        Click(plot);
        Object.FindObjectOfType<TowerCreator>().OnTowerViewClick(prototype);
        Engine.Frame();
    }

    static void Click(string name) => GameObject.Find(name).SendMessage("OnClick");

    static DropArea Plot(string name) => GameObject.Find(name).GetComponent<DropArea>();

    static UnitBase[] Units() => GameObject.Find("UnitsMap").GetComponentsInChildren<UnitBase>();

    [Fact]
    public void J5_TowerIsBuiltOnThePlotForItsEnergyAndNotWithoutIt()
    {
        StartBattle();
        float energy = Energy;
        Build("DropArea_3");
        Assert.Single(built);
        Assert.Equal(GameObject.Find("DropArea_3").transform.position, built[0].transform.position);
        Assert.Equal(energy - built[0].BuildCost, Energy);
        Assert.False(Plot("DropArea_3").Availiable);

        EnergyGenerator.Link.SpendEnergy(Energy - 1, false);
        Build("DropArea_4");
        Assert.Single(built);
        Assert.Equal(1, Energy);
    }

    /// <summary>DamageUp then AttackSpeedUp turn the first tower into the Gauss combo; a battery, then the sale.</summary>
    [Fact]
    public void J6_LevelUpsMakeTheCombo_BatteryBoostsTheTower_SaleRefunds70Percent()
    {
        StartBattle();
        Build("DropArea_3");
        Assert.Null(GameObject.Find("TowerManagerView"));
        Click(built[0].name);
        Click("UpgradeWithMod_0");
        Assert.Equal(2, built[0].Level);
        Assert.Equal(95 - 30 - 36, Energy);
        Click("UpgradeWithMod_1");
        Assert.Equal("Not enough energy", GameObject.Find("toastLabel").GetComponent<UILabel>().text);

        Messenger<float>.Broadcast("add_energy", 100f);
        Click("UpgradeWithMod_1");
        Engine.Frame();
        TowerBase gauss = built.Last();
        Assert.Equal(TowerType.Gauss, gauss.MyTowerType);
        Assert.Equal(3, gauss.Level);
        Assert.Equal(new[] { 0, 1 }, gauss.choosenMods);
        float damage = gauss.MyAttackers[0].Damage, speed = gauss.MyAttackers[0].AttackSpeed;

        Click("consumableButton");
        Assert.Equal(damage * 1.5f, gauss.MyAttackers[0].Damage, 3);
        Assert.Equal(speed * 1.5f, gauss.MyAttackers[0].AttackSpeed, 3);
        Assert.Equal(GameData.StartConsumables - 1, PlayerDataHolder.Link.ConsumableItems);

        float energy = Energy;
        Assert.Equal((int)(gauss.SpendEnergy * 0.7f), gauss.GetSellCost);
        Click("SellButton");
        Assert.Equal(energy + gauss.GetSellCost, Energy);
        Engine.Run(1);
        Assert.Null(GameObject.Find("TowerManagerView"));
    }

    [Fact]
    public void BatteryWithNoneLeftAsksTheShop()
    {
        StartBattle();
        PlayerDataHolder.Link.ConsumableItems = 0;
        var asked = new List<string>();
        Messenger<string>.AddListener("click_buy_product", asked.Add);
        Build("DropArea_3");
        Click(built[0].name);
        float damage = built[0].MyAttackers[0].Damage;

        Click("consumableButton");

        Assert.Equal(new[] { IAP.ModuleTd2Products[0].Key }, asked);
        Assert.Equal(damage, built[0].MyAttackers[0].Damage);
    }

    /// <summary>A tower beside the path shoots each unit of wave 1 to death; every kill pays the unit's energy.</summary>
    [Fact]
    public void J8_TowerShootsTheWaveDown_KillsPayEnergy()
    {
        StartMission2();
        Build("DropArea_1");
        var hits = new List<int>();
        int kills = 0;
        Messenger<IBaseInfo>.AddListener("Object_Die_Start", b => { kills++; hits.Add(-1); });
        Engine.Run(5);
        foreach (UnitBase unit in Units()) unit.TakeDamageEvent += (damage, type) => hits.Add(damage);
        float energy = Energy;

        Engine.Run(18);

        Assert.Equal(3, kills);
        Assert.Equal(new[] { 10, 10, 10, 10, -1 }, hits.Take(5));
        Assert.Equal(energy + 3 * LevelsData.Units[0].Energy + EnergyGenerator.Link.EnergyPerWave[1], Energy);
    }

    /// <summary>
    /// The second tower's slots: DamageAura makes the aura tower on plot 3; Burn, StunOnHit and EnergyOnKill go on one beside
    /// the path. A hit unit burns and stands stunned until both run out (only the stun's cooldown stays); the aura raises the
    /// neighbour's damage by 10%; each kill adds 1 to the tower's energy, passed on once over 1.
    /// </summary>
    [Fact]
    public void J8_DebuffsRunOut_KillModulePaysEnergy_AuraRaisesTheNeighboursDamage()
    {
        StartMission2(secondTower: true);
        Messenger<float>.Broadcast("add_energy", 300f);
        Build("DropArea_3", "Prototype_1");
        built[0].gameObject.SendMessage("OnClick");
        Click("UpgradeWithMod_3");
        Build("DropArea_1", "Prototype_1");
        TowerBase tower = built.Last();
        tower.gameObject.SendMessage("OnClick");
        foreach (string slot in new[] { "UpgradeWithMod_0", "UpgradeWithMod_1", "UpgradeWithMod_2" }) Click(slot);
        float damage = tower.MyAttackers[0].Damage;
        var paid = new List<float>();
        Messenger<float>.AddListener("add_energy", paid.Add);
        int kills = 0;
        Messenger<IBaseInfo>.AddListener("Object_Die_Start", b => kills++);

        Engine.Run(5);
        UnitBase unit = Units().First(u => u.GetComponent<Buff>() != null);
        Assert.Equal(new[] { typeof(Burn), typeof(StunOnHit) }, unit.GetComponents<Buff>().Select(b => b.BuffType));
        Assert.True(unit.GetComponent<Movement>().MoveSpeed < 0.01f);
        Engine.Run(2);
        Assert.True(unit.HP > 0);
        Assert.All(unit.GetComponents<Buff>(), b => Assert.Null(b.BuffType));
        Assert.Equal(LevelsData.Units[0].MoveSpeed, unit.GetComponent<Movement>().MoveSpeed, 3);
        Assert.Equal(damage * 1.1f, tower.MyAttackers[0].Damage, 3);
        Engine.Run(3);
        Assert.Equal(3, kills);
        Assert.Equal(new[] { 2f }, paid);
        Assert.Equal(1, tower.Energy);
    }

    /// <summary>AOEDamageOnKill and AOESlowOnKill on the second tower: its first kill blasts the unit behind, which is hurt and slowed.</summary>
    [Fact]
    public void J8_KillBlastHurtsAndSlowsTheUnitBehind()
    {
        StartMission2(true, "AOEDamageOnKill_1", "AOESlowOnKill_1");
        Messenger<float>.Broadcast("add_energy", 300f);
        Build("DropArea_1", "Prototype_1");
        built[0].gameObject.SendMessage("OnClick");
        Click("UpgradeWithMod_0");
        Click("UpgradeWithMod_1");
        UnitBase killed = null;
        Messenger<IBaseInfo>.AddListener("Object_Die_Start", b => killed = killed ?? (UnitBase)b);
        for (int i = 0; i < 300 && killed == null; i++) Engine.Frame();

        UnitBase behind = Units().Single(u => u != killed && u.HP < u.MaxHP);
        Assert.Equal(typeof(AOESlowOnKill), behind.GetComponent<Buff>().BuffType);
        Assert.True(behind.GetComponent<Movement>().MoveSpeed < LevelsData.Units[0].MoveSpeed);
    }

    /// <summary>The chosen skill (double damage) boosts the towers once a battle; x2 and pause set the time scale, resume keeps x2.</summary>
    [Fact]
    public void J9_SkillActsOnce_SpeedAndPauseSetTheTimeScale()
    {
        StartMission2();
        Build("DropArea_3");
        Engine.Run(1);
        IAttacker gun = built[0].MyAttackers[0];
        Click("SkillButton");
        Assert.Equal(10 + 10 * SkillStaticData.Factor(SkillType.DoubleDamage), gun.Damage, 3);
        Click("SkillButton");
        Assert.Equal(10 + 10 * SkillStaticData.Factor(SkillType.DoubleDamage), gun.Damage, 3);
        Engine.Run(SkillStaticData.Duration(SkillType.DoubleDamage) + 0.5f);
        Assert.Equal(10, gun.Damage, 3);
        Click("SkillButton");
        Assert.Equal(10, gun.Damage, 3);

        var scales = new List<float>();
        foreach (string button in new[] { "SpeedButton", "PauseButton", "SpeedButton", "PauseButton", "SpeedButton" })
        {
            Click(button);
            scales.Add(Time.timeScale);
        }
        Assert.Equal(new[] { 2f, 0f, 0f, 2f, 1f }, scales);
    }

    /// <summary>
    /// Mission 2 won with three towers and early waves: every unit dies, so all 10 souls kept give three stars; the first
    /// win pays gold (x1.2), dust, crystals and the mission's module, is stored and opens prototype 1 and the energy skill.
    /// Main menu follows, its encyclopedia on the unit met.
    /// </summary>
    [Fact]
    public void J10_WinPaysStarsAndRewards_UnlocksAndGoesToTheMainMenu()
    {
        StartMission2();
        foreach (string plot in new[] { "DropArea_1", "DropArea_3", "DropArea_4" }) Build(plot);
        int gold = PlayerDataHolder.Link.Gold;
        string module = GameData.Missions[1].modules[0];
        int modules = PlayerDataHolder.Link.Modules.GetValueOrDefault(module);
        for (int i = 0; i < 60 && GameObject.Find("resultLabel") == null; i++)
        {
            Click("NextWaveButton");
            Engine.Run(2);
        }

        Assert.Equal("Victory", GameObject.Find("resultLabel").GetComponent<UILabel>().text);
        Assert.Equal(3, PlayerDataHolder.Link.GetMissionStarsByLevel(2));
        Assert.Contains("2", PlayerPrefs.GetString(PlayerDataHolder.KEY_MISSIONS));
        Assert.Equal(gold + (int)(GameData.Missions[1].FirstGold * 1.2f), PlayerDataHolder.Link.Gold);
        Assert.Equal(modules + 1, PlayerDataHolder.Link.Modules[module]);
        Assert.Equal(GameData.StartDust + GameData.Missions[1].Dust, PlayerDataHolder.Link.Dust);
        Assert.Equal(GameData.StartCrystals + GameData.Missions[1].Crystals, PlayerDataHolder.Link.Crystals);
        Assert.False(PlayerDataHolder.Link.Prototypes[1].isLock);
        Assert.Equal(1, PlayerDataHolder.Link.Skills[SkillType.Energy]);
        Assert.Equal(0f, Time.timeScale);

        Click("MainMenuButton");
        Engine.Run(8);
        Assert.Equal("MainMenuScene", SceneManager.GetActiveScene().name);
        Assert.Equal(1f, Time.timeScale);

        // The marines met are a new encyclopedia entry; the encyclopedia opens on it in the enemies menu and it is read.
        EncyclopediaDataItem marine = EncyclopediaHolder.Link.items.Single(i => i.stringId == "Encyclopedia/Unitname_TerranMarine");
        Assert.Equal(EncyclopediaStages.New, marine.stage);
        TestKit.Click("KnowledgeButton");
        Assert.Equal("Marine", GameObject.Find("enemiesDesc").GetComponentsInChildren<UILabel>().First(l => l.name == "title").text);
        Assert.Equal(EncyclopediaStages.Know, marine.stage);
    }

    [Fact]
    public void LosingEverySoulShowsDefeat_RestartLoadsTheMissionAgain()
    {
        StartMission2();
        var results = new List<int>();
        Messenger<int, object[]>.AddListener("level_complite", (stars, rewards) => results.Add(stars));
        Engine.Run(100);

        Assert.Equal("Defeat", GameObject.Find("resultLabel").GetComponent<UILabel>().text);
        Assert.All(results, stars => Assert.Equal(0, stars));
        Assert.Equal(0, PlayerDataHolder.Link.GetMissionStarsByLevel(2));

        Click("RestartButton");
        Engine.Run(10);
        Assert.Equal(10, GameObject.Find("Core").GetComponentsInChildren<SoulAI>(true).Length);
        Assert.Null(GameObject.Find("resultLabel"));
    }

    /// <summary>The unit's element table (Element_None's by the attacker's element: fire 0.9, water 1.1; Element_Fire's: water 2) scales its damage, then armour; a shield takes only big hits.</summary>
    [Fact]
    public void UnitDamage_ByAttackElementAndArmour_ShieldStopsSmallHits()
    {
        StartMission2();
        Engine.Run(6);
        UnitTarget unit = Units()[0].GetComponent<UnitTarget>();
        float hp = unit.MaxHP = unit.HP = 100;

        unit.TakeDamage(10, DamageType.NORMAL, ElementType.Fire);
        Assert.Equal(hp - 9, unit.HP, 3);
        unit.TakeDamage(10, DamageType.NORMAL, ElementType.Water);
        Assert.Equal(hp - 20, unit.HP, 3);
        Element own = unit.MyElement;
        unit.MyElement = ScriptableObjectDatabase.Link.GetElement(ElementType.Fire);
        unit.TakeDamage(10, DamageType.NORMAL, ElementType.Water);
        Assert.Equal(hp - 40, unit.HP, 3);
        unit.MyElement = own;

        unit.Armor = 100;
        unit.TakeDamage(10, DamageType.NORMAL, ElementType.Fire);
        unit.TakeDamage(4, DamageType.FIX_DAMAGE, ElementType.Fire);
        Assert.Equal(hp - 48.5f, unit.HP, 3);

        unit.MaxShield = 2;
        unit.AddShield(2);
        unit.TakeDamage(100, DamageType.NORMAL, ElementType.None);
        unit.TakeDamage(200, DamageType.NORMAL, ElementType.None);
        Assert.Equal(hp - 48.5f, unit.HP, 3);
        Assert.Equal(1, unit.ShieldCount);
    }

    /// <summary>The extra path forks round plots 1 and 2: a tower on one makes the other unavailable, its sale frees both.</summary>
    [Fact]
    public void PlotThatWouldBlockEveryPathIsUnavailable_UntilTheTowerIsSold()
    {
        StartMission2();
        Build("DropArea_1");
        Assert.Equal(new[] { false, false, true, true }, DropZonesController.Link.dropAreaList.Select(d => d.Availiable));

        Click(built[0].name);
        Click("SellButton");
        Engine.Run(5);
        Assert.All(DropZonesController.Link.dropAreaList, d => Assert.True(d.Availiable));
    }

    /// <summary>Stars from souls kept of 10: none 0, under 4 one, under 9 two, else three.</summary>
    [Fact]
    public void StarsFromSoulsKept()
    {
        StartBattle();
        var stars = new List<int>();
        Messenger<int, object[]>.AddListener("level_complite", (s, rewards) => stars.Add(s));
        foreach (int kept in new[] { 0, 3, 4, 8, 9, 10 })
            Messenger<int, int>.Broadcast("end_game_event", 10, kept);
        Assert.Equal(new[] { 0, 1, 2, 2, 3, 3 }, stars);
    }

    /// <summary>
    /// The first win pays first gold, dust and (two stars) crystals; a better replay pays second gold (x1.2 at three stars)
    /// and the module; an equal replay only gold; hard mode doubles the gold.
    /// </summary>
    [Fact]
    public void RewardsOnFirstAndLaterWins_HardModeDoublesGold()
    {
        StartBattle();
        var rewards = new List<string>();
        Messenger<int, object[]>.AddListener("level_complite", (s, r) => rewards.Add(string.Join(",", r)));
        Mission mission = GameData.Missions[0];
        int modules = PlayerDataHolder.Link.Modules[mission.modules[0]];

        Messenger<int, int>.Broadcast("end_game_event", 10, 5);
        Messenger<int, int>.Broadcast("end_game_event", 10, 10);
        Messenger<int, int>.Broadcast("end_game_event", 10, 10);
        DataHolder.Link.HardModIsActiv = true;
        Messenger<int, int>.Broadcast("end_game_event", 10, 10);

        Assert.Equal(new[] { $"{mission.FirstGold},{mission.Dust},{mission.Crystals},", $"90,0,0,{mission.modules[0]}", "90,0,0,", "180,0,0," }, rewards);
        Assert.Equal(GameData.StartGold + mission.FirstGold + 90 + 90 + 180, PlayerDataHolder.Link.Gold);
        Assert.Equal(modules + 1, PlayerDataHolder.Link.Modules[mission.modules[0]]);
        Assert.Equal(3, PlayerDataHolder.Link.GetMissionStarsByLevel(1));
    }
}
