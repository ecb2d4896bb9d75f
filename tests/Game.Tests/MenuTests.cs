/*
 * Taps through the main menu's panels with TestKit.Click and TestKit.Hold, then checks the saved
 * player data, PlayerPrefs entries and labels that result. Most tests open the menu with
 * TestKit.Menu, some after seeding PlayerPrefs in its callback, so the menu reads those values on
 * start. Prices and grants are checked against GameData and ScriptableObjectDatabase or against
 * fixed numbers. The rule tests call PlayerDataHolder, Chest and the laboratory directly to pin
 * down the prices, slots and contents behind the taps.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>J3, J11-J16: the main menu's panels from a tap to the saved result, and the rules they rest on.</summary>
public class MenuTests
{
    /// <summary>
    /// Reads Link on each use, so it follows whichever player object is current after a scene
    /// change.
    /// </summary>
    static PlayerDataHolder Player => PlayerDataHolder.Link;

    static string Text(string name) => GameObject.Find(name).GetComponent<UILabel>().text;

    /// <summary>
    /// Includes inactive labels and takes the first one with that name under the parent; First
    /// throws when there is none.
    /// </summary>
    static string Text(string parent, string name) => GameObject.Find(parent).GetComponentsInChildren<UILabel>(true).First(l => l.name == name).text;

    /// <summary>
    /// A planet counts as open when the first collider under it, inactive ones included, is
    /// enabled.
    /// </summary>
    static bool Open(string planet) => GameObject.Find(planet).GetComponentsInChildren<Collider>(true)[0].enabled;

    [Fact]
    public void J3_ChosenMission_LoadsThroughLoadingIntoItsRaceScene_LockedPlanetStaysShut()
    {
        TestKit.Menu();
        // Planet1 is still locked on a fresh start, so tapping it opens no planet panel.
        TestKit.Click("Planet1");
        Assert.Null(GameObject.Find("planetPanel"));

        TestKit.Click("Planet0");
        Assert.StartsWith("Planet: First planet", Text("desc", "titleLabel"));
        // The names are clicked in turn: the first mission, then its start button, which goes
        // through the loading scene.
        TestKit.Click("Mission1", "StartMissionButton");
        Assert.Equal(Mission.TestLoadingScene, SceneManager.GetActiveScene().name);
        Engine.Run(4);
        Assert.Equal(Mission.BattleSceneNameTerran, SceneManager.GetActiveScene().name);
        Assert.Equal(1, DataHolder.Link.mission.Level);
    }

    /// <summary>Missions 1-39 won: mission 40 on the fourth planet runs the final level (slot 0 alone, 50 upgrades), whose tower levels up and sells; its win opens hard mode.</summary>
    [Fact]
    public void J3_HardMode_OpensAfterFortyMissions_TogglesAndScalesTheMission()
    {
        // Missions 1 to 40 are saved; the first 39 have one star each and mission 40 has 0, so
        // only the last mission is left to win.
        TestKit.Menu(() => PlayerPrefs.SetString(PlayerDataHolder.KEY_MISSIONS,
            JsonHelper.ToJson(Enumerable.Range(1, 40).ToArray(), Enumerable.Repeat(1, 39).Append(0).ToArray())));
        // The mode switch is absent until hard mode has been earned.
        Assert.Null(GameObject.Find("ChangeWorldButton"));
        TestKit.Click("Planet3");
        Assert.StartsWith("Planet: Fourth planet", Text("desc", "titleLabel"));
        Engine.Run(3);
        TestKit.Click("Mission10", "StartMissionButton");
        Engine.Run(8);
        // The final level gives slot 0 fifty upgrades and leaves slot 1 without a basis, so only
        // one tower type can be built.
        Assert.Equal(50, DataHolder.Link.prototypes[0].MyUpgrades.Count);
        Assert.Null(DataHolder.Link.prototypes[1].MyBasis);
        // Its tower opens the tower panel: a level-up, then the sale.
        TestKit.Click("DropArea_3");
        // Places prototype 0 on the selected drop area by calling the creator directly.
        Object.FindObjectOfType<TowerCreator>().OnTowerViewClick("Prototype_0");
        Engine.Run(2);
        TestKit.Click("Tower_BaseBasis(Clone)", "upgradeWithoutMods");
        Assert.Equal("Level 2", Text("levellabel"));
        TowerBase tower = Object.FindObjectOfType<TowerBase>();
        float energy = EnergyGenerator.Link.Energy;
        // Program.Execute takes a command and its argument. Selling adds the tower's GetSellCost
        // to the energy read before the sale.
        Program.Execute(new[] { "click", "SellButton" });
        Assert.Equal(energy + tower.GetSellCost, EnergyGenerator.Link.Energy);
        // Winning mission 40 and going back to the menu is what makes the mode switch appear.
        Program.Execute(new[] { "call", "GameSceneButtons.WinAction" });
        TestKit.Click("MainMenuButton");
        Engine.Run(6);
        TestKit.Click("ChangeWorldButton");

        // The toggle is stored as 1 under hard_level_key.
        Assert.Equal(1, PlayerPrefs.GetInt("hard_level_key"));
        Assert.Equal("Normal mode", Text("modeLabel"));
        Mission mission = GameData.Missions[0];
        DataHolder.Link.LoadMission(mission);
        // The cast truncates the scaled start energy; with the factor of 3 seen in the loader
        // tests, 100 becomes 300.
        Assert.Equal((int)(mission.StartEnergy * DataHolder.Link.HardStartEnergyFactor), DataHolder.Link.GetStartEnergy);
        Assert.True(DataHolder.Link.HardModIsActiv);
    }

    [Fact]
    public void J11_Shop_SpendsCrystalsForModulesDustAndBlueprints_StoreRefusesUnpaid()
    {
        TestKit.Menu();
        // The third module offer costs 20 crystals and raises the Burn_1 stock from 1 to 2.
        TestKit.Click("ShopButton", "ShopModulesTab", "ShopMod3", "BuyModuleButton", "GiftOkButton");
        Assert.Equal(GameData.StartCrystals - 20, Player.Crystals);
        Assert.Equal(2, Player.Modules["Burn_1"]);

        // The first dust pack adds 100 dust, which is saved to PlayerPrefs at once.
        TestKit.Click("ShopDustTab", "Dust1", "ConfirmYesButton");
        Assert.Equal(GameData.StartDust + 100, PlayerPrefs.GetInt(PlayerDataHolder.KEY_DUST));

        int crystals = Player.Crystals;
        // Without a paid purchase, the crystal pack grants nothing.
        TestKit.Click("ShopCrystalsTab", "Crystals1");
        Assert.Equal(crystals, Player.Crystals);

        // The blueprint tab lists the combos, the one-module combo first; buying it opens that combo.
        TestKit.Click("ShopBlueprintsTab", "Blueprint1", "ConfirmYesButton", "GiftOkButton");
        Assert.Equal(crystals - 5, Player.Crystals);
        Assert.True(EncyclopediaHolder.Link.IsTowerComboOpened(TowerType.DamageAuraTower));
    }

    /// <summary>Too few crystals: the module can't be bought and a dearer pack asks to go to the crystals tab.</summary>
    [Fact]
    public void Shop_WithTooFewCrystals_BuysNothing()
    {
        TestKit.Menu(() => PlayerPrefs.SetInt(PlayerDataHolder.KEY_VIP_GOLD, 15));
        // With 15 crystals, the 20-crystal module fails; the second dust pack is also out of
        // reach, so the confirm panel offers the crystals tab.
        TestKit.Click("ShopButton", "ShopModulesTab", "ShopMod3", "BuyModuleButton", "ShopDustTab", "Dust2");
        Assert.Equal(15, Player.Crystals);
        Assert.Equal(1, Player.Modules["Burn_1"]);
        Assert.Equal("Not enough crystals. Go to the shop?", Text("ConfirmPanel", "titleLabel"));
    }

    [Fact]
    public void Store_WhenPaidByTheTest_GrantsCrystalsOrBatteries()
    {
        TestKit.Menu();
        int batteries = Player.ConsumableItems;
        // The paid flag is global, so finally resets it even when a click throws, keeping other
        // tests unpaid.
        StandardPurchasingModule.SetPaidForTests(true);
        try
        {
            TestKit.Click("ShopButton", "ShopCrystalsTab", "Crystals2", "ShopPowerupsTab", "Powerup2");
        }
        finally { StandardPurchasingModule.SetPaidForTests(false); }
        // Worked numbers: the second crystal pack grants 320 crystals and the second power-up
        // grants 5 batteries.
        Assert.Equal(GameData.StartCrystals + 320, Player.Crystals);
        Assert.Equal(batteries + 5, PlayerPrefs.GetInt("consumable_items"));
    }

    [Fact]
    public void J12_PaidChest_SpendsCrystals_GrantsDustAndModules_ShowsTheGift()
    {
        TestKit.Menu();
        // The total module count before buying lets the check cover random picks whose names are
        // not known in advance.
        int modules = Player.Modules.Values.Sum();
        TestKit.Click("ShopButton", "ShopChestsTab", "Chest1", "ChestBuyButton");

        Chest chest = GameData.Chests[0];
        // The expected values come from the first chest asset itself, so they follow its cost,
        // dust and random counts.
        Assert.Equal(GameData.StartCrystals - chest.CrystalCost, Player.Crystals);
        Assert.Equal(GameData.StartDust + chest.Dust, Player.Dust);
        Assert.Equal(modules + chest.randomModules.Sum(r => r.Count), Player.Modules.Values.Sum());
        Assert.Equal("x " + chest.Dust, Text("giftPanel", "quantity"));
    }

    /// <summary>Chest contents by type: fixed modules by name within their levels, random ones from the stable or unstable lists.</summary>
    [Fact]
    public void Chest_Contents_FollowTheirType()
    {
        TestKit.Menu();
        // Worked count: one fixed entry plus 3 unstable and 2 stable random modules makes 6
        // modules in total.
        Chest chest = ScriptableObject.CreateInstance<Chest>();
        chest.modules.Add(new EstablishedModulesData { ModuleName = "Burn", startLevel = 2, endLevel = 3 });
        chest.randomModules.Add(new RandomModulesData { randomChestType = RandomChestType.RandomUnstable, Count = 3 });
        chest.randomModules.Add(new RandomModulesData { randomChestType = RandomChestType.HasStable, Count = 2 });

        Dictionary<string, int> got = chest.GetModulesByChest;

        Assert.Equal(6, got.Values.Sum());
        // A fixed entry with levels 2 to 3 yields exactly one key, either Burn_2 or Burn_3.
        Assert.Single(got.Keys, k => k == "Burn_2" || k == "Burn_3");
        Assert.Equal(3, got.Where(kv => kv.Key.Contains("Unstable")).Sum(kv => kv.Value));
        // The remaining stable random picks, once passed through ParseModuleObjectName, must be
        // among the player's unlocked modules.
        Assert.All(got.Keys.Where(k => !k.StartsWith("Burn_") && !k.Contains("Unstable")),
            k => Assert.Contains(ModImageFiller.ParseModuleObjectName(k), Player.GetUnlockModules));
    }

    [Fact]
    public void J13_Prototype_ModuleRefitted_UpgradedForGold_RerollCostsCrystals()
    {
        TestKit.Menu();
        // Prototype2 is locked on a fresh start, so tapping it opens no info panel.
        TestKit.Click("PrototypesButton", "Prototype2");
        Assert.Null(GameObject.Find("prototypeInfoPanel"));

        // Fitting the first offered module into slot 1 puts AttackSpeedUp_1 in mode 0 and returns
        // the DamageUp_1 it held to the stock, which becomes 2.
        TestKit.Click("Prototype1", "Slot1", "ProtoMod1");
        Assert.Equal("AttackSpeedUp_1", Player.Prototypes[0].MyModes[0]);
        Assert.Equal(2, Player.Modules["DamageUp_1"]);

        // The two confirmed rerolls cost 15 and then 30 crystals.
        TestKit.Click("ProtoUpgradeButton", "RerollButton", "ConfirmYesButton", "RerollButton", "ConfirmYesButton");
        Assert.Equal(GameData.StartCrystals - 15 - 30, Player.Crystals);
        TestKit.Click("Upgrade1", "UpgradeBuyButton");
        Assert.Single(Player.Prototypes[0].MyUpgrades);
        Assert.Equal(GameData.StartGold - Upgrade.GetUpgradeCost(1), Player.Gold);
        // The first upgrade opens the third slot, which turns from locked_mod to empty, and the
        // saved reroll count is back at 0.
        Assert.Equal(string.Empty, Player.Prototypes[0].MyModes[2]);
        Assert.Contains("\"CountReRoll\":0", PlayerPrefs.GetString(PlayerDataHolder.KEY_PROTOTYPES));

        // The element button opens the element's page in the towers tab: Element_None's row, Fire's column 90%.
        TestKit.Click("ProtoElementButton");
        Assert.Equal("No element", Text("towersDesc", "title"));
        Assert.Equal("90%", Text("elementsDesc", "percent3"));
    }

    /// <summary>Reroll prices double from 15 after the free one; upgrades open slots 3-5 at 1, 3 and 7 and stop one short of the cap.</summary>
    [Fact]
    public void Prototype_RerollPrices_SlotUnlocks_AndLevelCap()
    {
        TestKit.Menu(() => PlayerPrefs.SetInt(PlayerDataHolder.KEY_GOLD, 1000000));
        // Worked table: the price is 0 for the first reroll, then starts at 15 and doubles each
        // time up to 480, where it stays from index 6 on.
        Assert.Equal(new[] { 0, 15, 30, 60, 120, 240, 480, 480 }, Enumerable.Range(0, 8).Select(Player.GetReRollCost));

        var up = new UpgradeData { UpgradeName = "Damage", upgradeType = UpgradeType.Common };
        // Sixty attempts are more than the cap allows, so the later calls must be refused.
        for (int i = 0; i < 60; i++)
        {
            Player.UpgradePrototype(0, up);
            // After two upgrades only slot 3 is open; after three, slot 4 opens too, and slot 5
            // stays locked until later.
            if (i == 1) Assert.Equal(new[] { "", "locked_mod", "locked_mod" }, Player.Prototypes[0].MyModes.Skip(2));
            if (i == 2) Assert.Equal(new[] { "", "", "locked_mod" }, Player.Prototypes[0].MyModes.Skip(2));
        }
        // The count stops at 49 with every slot open, and the prototype then reports its maximum
        // level.
        Assert.Equal(49, Player.Prototypes[0].MyUpgrades.Count);
        Assert.Equal(new[] { "", "", "" }, Player.Prototypes[0].MyModes.Skip(2));
        Assert.True(Player.PrototypeLevelIsMax(0));
    }

    /// <summary>
    /// Each action runs when its button is held for its time, a shorter hold cancels: two level-3 modules fuse into a
    /// level-4 one that a tower's slot takes into battle; then stabilize and atomize.
    /// </summary>
    [Fact]
    public void J14_Laboratory_FusesAtomizesAndStabilizes()
    {
        // The seeded data is 500 dust, two Burn_3 modules and one FearUnstable_1.
        TestKit.Menu(() =>
        {
            PlayerPrefs.SetInt(PlayerDataHolder.KEY_DUST, 500);
            PlayerPrefs.SetString(PlayerDataHolder.KEY_MODULES, JsonHelper.ToJson(new[] { "Burn_3", "FearUnstable_1" }, new[] { 2, 1 }));
        });
        // Clicking LabMod1 twice puts a module of the same Burn_3 stack in both fusion inputs.
        TestKit.Click("LabButton", "LabMod1", "LabMod1");
        // A one-unit hold is too short and changes nothing; a two-unit hold fuses the pair into
        // one Burn_4 for the level-3 level-up cost.
        TestKit.Hold("FusionButton", 1);
        Assert.Equal(2, Player.Modules["Burn_3"]);
        TestKit.Hold("FusionButton", 2);
        Assert.Equal(1, Player.Modules["Burn_4"]);
        Assert.False(Player.Modules.ContainsKey("Burn_3"));
        Assert.Equal(500 - ScriptableObjectDatabase.GetModuleLevelUpCost(3), Player.Dust);

        int dust = Player.Dust;
        TestKit.Click("LabStabilizeTab", "LabMod2");
        // Stabilizing turns FearUnstable_1 into Fear_1 for the level-1 stabilization cost.
        TestKit.Hold("StabilizeButton", 2);
        Assert.Equal(1, Player.Modules["Fear_1"]);
        Assert.False(Player.Modules.ContainsKey("FearUnstable_1"));
        Assert.Equal(dust - ScriptableObjectDatabase.GetStabilizationCost(1), Player.Dust);

        dust = Player.Dust;
        TestKit.Click("LabAtomizeTab", "LabMod2");
        TestKit.Hold("AtomizeButton", 2);
        Assert.False(Player.Modules.ContainsKey("Fear_1"));
        // Worked number: atomizing Fear_1 returns 75 + 25 = 100 dust.
        Assert.Equal(dust + 75 + 25, Player.Dust);

        TestKit.Click("ModuleActionPanelClose", "PrototypesButton", "Prototype1", "Slot1", "ProtoMod1");
        Assert.Equal("Burn_4", Player.Prototypes[0].MyModes[0]);
        // LoadMission builds the battle prototypes from the saved modes, so the fused module
        // arrives in battle at level 4.
        DataHolder.Link.LoadMission(GameData.Missions[1]);
        Assert.Equal(4, DataHolder.Link.prototypes[0].MyModes[0].module.level);
    }

    /// <summary>Fusion: the same module gives one level above the higher; too little dust fuses nothing.</summary>
    [Fact]
    public void Fusion_WithTooLittleDust_KeepsBothModules()
    {
        TestKit.Menu(() =>
        {
            PlayerPrefs.SetInt(PlayerDataHolder.KEY_DUST, 5);
            PlayerPrefs.SetString(PlayerDataHolder.KEY_MODULES, JsonHelper.ToJson(new[] { "Burn_1", "Burn_2" }, new[] { 1, 1 }));
        });
        TestKit.Click("LabButton", "LabMod1", "LabMod1");
        // Burn_1 with Burn_2 previews level 3, one above the higher input.
        Assert.Equal("3", GameObject.Find("mod1result").GetComponent<ModulePresenterOnLaboratory>().ModLevel.ToString());
        // With only 5 dust the fusion is refused: both modules stay, the dust stays at 5 and a
        // toast is shown.
        TestKit.Hold("FusionButton", 2);
        Assert.Equal(new[] { "Burn_1", "Burn_2" }, Player.Modules.Keys.OrderBy(k => k));
        Assert.Equal(5, Player.Dust);
        Assert.Equal("Not enough dust", Text("toastLabel"));
    }

    [Fact]
    public void J15_Skill_UpgradedForGold_ChosenSkillStored_LockedSkillIgnored()
    {
        // The seeded skills are DoubleDamage at level 1, Energy at 0 and Stun at 1.
        TestKit.Menu(() => PlayerPrefs.SetString(PlayerDataHolder.KEY_SKILLS, JsonHelper.ToJson(new[] { SkillType.DoubleDamage, SkillType.Energy, SkillType.Stun }, new[] { 1, 0, 1 })));
        // This path raises DoubleDamage from 1 to 2 and charges the cost of the first skill's
        // first data item.
        TestKit.Click("SkillsButton", "skill_energy", "SkillUpgradeButton", "GiftOkButton");
        Assert.Equal(2, Player.GetLevelSkill(SkillType.DoubleDamage));
        Assert.Equal(GameData.StartGold - GameData.Skills[0].DataItems[0].Cost, Player.Gold);

        // Choosing Stun stores its enum value as the selected skill; Energy, at level 0, stays at
        // 0.
        TestKit.Click("skill_stun", "SkillUseButton");
        Assert.Equal((int)SkillType.Stun, PlayerPrefs.GetInt(PlayerDataHolder.KEY_SELECT_SKILL));
        Assert.Equal(0, Player.GetLevelSkill(SkillType.Energy));
    }

    [Fact]
    public void J16_Encyclopedia_EntryOpenedByAnEvent_ShownNew_MarkedRead()
    {
        TestKit.Menu();
        // Adding Fear_1 shows a gift panel first, which must be closed before the encyclopedia
        // opens on the new entry.
        Player.AddModule("Fear_1");
        TestKit.Click("GiftOkButton", "KnowledgeButton");

        Assert.Equal("About the module [78fff7]Fear[-]", Text("modDesc", "title"));
        Assert.Equal("Modules/module_title_Fear", PlayerPrefs.GetString("ENCYCLOPEDIA_LAST_WATCH_ITEM"));
        EncyclopediaDataItem item = EncyclopediaHolder.Link.items.Single(i => i.stringId == "Modules/module_title_Fear");
        Assert.Equal(EncyclopediaStages.Know, item.stage);
        // The saved entry carries stage 1, the Know stage asserted above.
        Assert.Contains("\"Modules/module_title_Fear\",\"stage\":1", PlayerPrefs.GetString("encyclopedia_key_"));
        // Broadcasting the new-module event again keeps the stage at Know, and unread items
        // remain.
        Messenger<string>.Broadcast("encyclopedia_new_module", "Fear");
        Assert.Equal(EncyclopediaStages.Know, item.stage);
        Assert.True(EncyclopediaHolder.Link.HasUnReadItems);
    }

    /// <summary>Planet i opens after 10*i missions with stars; the stars per planet add up its missions.</summary>
    [Fact]
    public void Planets_UnlockByMissionsDone()
    {
        // Eleven missions are saved: ten with two stars each and one with none, giving 20 stars.
        // Ten finished missions open Planet1; Planet2 needs twenty.
        TestKit.Menu(() => PlayerPrefs.SetString(PlayerDataHolder.KEY_MISSIONS,
            JsonHelper.ToJson(Enumerable.Range(1, 11).ToArray(), Enumerable.Repeat(2, 10).Append(0).ToArray())));
        Assert.Equal("20/30", Text("progress"));
        Assert.True(Open("Planet1"));
        Assert.False(Open("Planet2"));
    }
}
