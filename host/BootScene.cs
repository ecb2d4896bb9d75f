using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The boot scene (build index 0): the persistent managers and the loader of the main menu; the player's data
/// object that the main menu carries; and the loading scene.
/// </summary>
public static class BootScene
{
    /// <summary>The managers that keep themselves across scenes, then LoadingMainMenuScene, which opens the menu.</summary>
    public static void Build()
    {
        ScriptableObjectDatabase database = Add<ScriptableObjectDatabase>();
        Set(database, "modules", GameData.Modules);
        Set(database, "elements", GameData.Elements);
        Set(database, "bases", GameData.Bases);
        database.MyUpgrades = GameData.Upgrades;
        Set(database, "skills", GameData.Skills);
        Set(database, "bonusData", GameData.BonusData);
        Set(database, "moduleCosts", new[] { 20, 40, 80, 160, 320 }.ToList());
        ComboResolver combos = Add<ComboResolver>();
        combos.Combos = Prefabs.Combos.ToList();
        combos.PlainTower = Prefabs.PlainTower;
        Set(Add<AudioManager>(), "clips", GameData.Clips);
        Add<SpawnDelayHolder>();
        Add<UnitsClassScriptableObject>();
        Add<PackResolver>();
        Add<StatisticsManager>();
        Add<IAP>();
        Add<AchivmentUnlocker>();
        Add<LoadingMainMenuScene>();
    }

    /// <summary>
    /// The player's data object of the main menu: DataHolder keeps the whole object across scenes, and a copy
    /// in a later menu removes itself. On a first run PlayerDataHolder starts mission 1 from here.
    /// </summary>
    public static void AddPlayerData()
    {
        DataHolder data = Add<DataHolder>();
        data.firstMission = GameData.Missions[0];
        for (int i = 0; i < 5; i++)
            data.prototypes.Add(SceneKit.Add<Prototype>("Prototype_" + i, data.transform));
        PlayerDataHolder player = data.gameObject.AddComponent<PlayerDataHolder>();
        player.SimpleStartModules = GameData.StartModules.ToList();
        player.StartPrototype[0].MyModes = GameData.FirstTowerModules.ToArray();
        player.StartPrototype[1].MyModes = GameData.SecondTowerModules.ToArray();
        Set(player, "_gold", GameData.StartGold);
        Set(player, "_crystals", GameData.StartCrystals);
        Set(player, "_dust", GameData.StartDust);
        Set(player, "_consumable", GameData.StartConsumables);
        Set(data.gameObject.AddComponent<GlobalUnlocker>(), "pl", player);
        data.gameObject.AddComponent<EncyclopediaHolder>().pl = player;
        MyAssetStaticManager assets = data.gameObject.AddComponent<MyAssetStaticManager>();
        assets.skills = GameData.Skills.ToList();
        assets.allModules = GameData.Modules.ToList();
        Set(assets, "allBasis", GameData.Bases.ToList());
        Set(assets, "allUpgrade", GameData.Upgrades.ToList());
        assets.costTear1 = new[] { 20, 40, 80 }.ToList();
        assets.costTear2 = new[] { 40, 80, 160 }.ToList();
    }

    /// <summary>load_test: TestLoading with its hint label, tower sprite and five module sprites.</summary>
    public static void BuildLoading()
    {
        TestLoading loading = SceneKit.Add<TestLoading>("TestLoading");
        Set(loading, "modSprites", Enumerable.Range(0, 5).Select(i =>
        {
            UISprite sprite = SceneKit.Add<UISprite>("Mod_" + i, loading.transform);
            sprite.gameObject.SetActive(false);
            return sprite;
        }).ToArray());
        Get<UISprite>(loading, "towerSprite").gameObject.SetActive(false);
    }

    static T Add<T>() where T : Component => SceneKit.Add<T>(typeof(T).Name);

    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

    static T Get<T>(object target, string field) =>
        (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
}
