using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>The game's data (the editor's assets), created in its plainest working form.</summary>
public static class GameData
{
    /// <summary>Every concrete module kind; each is made at levels 1 to 5 (the laboratory fuses up to 5) as "Kind_level".</summary>
    static readonly Type[] ModuleKinds =
    {
        typeof(DamageUp), typeof(RangeUp), typeof(AttackSpeedUp), typeof(AOEUp), typeof(LevelUp), typeof(Mirror),
        typeof(StableModule), typeof(EmptyModule), typeof(Burn), typeof(AOEBurn), typeof(SlowOnHit), typeof(StunOnHit),
        typeof(Fear), typeof(DesolatorOnHit), typeof(PercentDamage), typeof(EnergyOnHit), typeof(Charge),
        typeof(DamageFromEnergy), typeof(DamageHeatUp), typeof(RangeHeatUp), typeof(AttackSpeedHeatUp), typeof(Income),
        typeof(SelfDestruct), typeof(CriticalStrike), typeof(Recycle), typeof(DamageAura), typeof(RangeAura),
        typeof(SpeedAura), typeof(ChainAttack), typeof(EnergyOnKill), typeof(LivesUpOnKill), typeof(Overkill),
        typeof(DamageStackOnKill), typeof(RangeStackOnKill), typeof(SpeedStackOnKill), typeof(AOEDamageOnKill),
        typeof(AOESlowOnKill), typeof(AOEStunOnKill),
    };

    /// <summary>Every sound the code plays by name (Play_sound, Play_music, PlayLoopSound, PlaySoundAtTime): blank clips.</summary>
    static readonly string[] ClipNames =
    {
        "menu_music", "win_music", "lose_music", "Modern_App_UI_Button_1", "Mech_Gear_Clunk_Lock_21", "reward01",
        "Start_Game_2", "soul_lost_sound", "plane_red_explo", "lightning_loop", "fireloop",
        "Abstract_Electric_Power_Up", "Abstract_Game_Item_Hit_2", "Alien_Sac_Explode_3", "Big_Warehouse_Game_Hit", "BloodExplosion",
        "DP-116-STEELFINGER_shot_21", "Dark_Matter_Power_Up", "FireExplosion6", "FireIn", "Fly2", "Game_Twisted_Power_Down_4",
        "Game_Water_Pressure_Burst", "LightningImpact1", "Male_Pain_28", "Male_Pain_64", "Mech_Gear_Clunk_Lock_1",
        "Phaser_Game_UI_Tap", "Sci-fi_Epic_Power_Up", "aura01", "bomb_timer", "bubble_red_tap", "gaus_gun", "m08_death_short_04",
        "mystic_explosion_blackhole2", "mystic_explosion_lightning", "mystic_explosion_nuke3", "mystic_explosion_small3",
        "mystic_shoot_nuke", "orbital02", "orbital_hit", "reaload_1", "reaload_12", "reaload_2", "rocket_impact3", "rocket_loop2",
    };

    public const int MissionsPerPlanet = 10;

    public static List<Element> Elements;
    public static List<ModulePrototype> Modules;
    public static List<Basis> Bases;
    public static Upgrade[] Upgrades;
    public static List<SkillData> Skills;
    public static DropAreaBonus BonusData;
    public static List<Chest> Chests;
    /// <summary>Level 1 to 40: planet 0 Terran (1-10), 1 Zerg (11-20), 2 Protoss (21-30), 3 Terran (31-40, 40 the final level); LevelName "Level_N".</summary>
    public static List<Mission> Missions;
    public static List<PlanetSciptableObject> Planets;
    public static List<AudioClip> Clips;
    /// <summary>The player's start modules (PlayerDataHolder.SimpleStartModules): the start towers' modules.</summary>
    public static List<string> StartModules;
    /// <summary>The first tower's start slots (PlayerDataHolder.StartPrototype[0]): DamageUp and AttackSpeedUp make the Gauss combo.</summary>
    public static readonly string[] FirstTowerModules = { "DamageUp_1", "AttackSpeedUp_1", "locked_mod", "locked_mod", "locked_mod" };
    /// <summary>The second tower's start slots (StartPrototype[1]): debuffs on hit, an on-kill module and the aura combo's module.</summary>
    public static readonly string[] SecondTowerModules = { "Burn_1", "StunOnHit_1", "EnergyOnKill_1", "DamageAura_1", "locked_mod" };
    public const int StartGold = 500, StartCrystals = 50, StartDust = 200, StartConsumables = 2;

    public static void Create()
    {
        CreateAssets();
        Prefabs.Create();
        LevelsData.Create();
        // Assets and prefab holders belong to no scene: they outlive every scene load.
        foreach (GameObject holder in Engine.GameObjects.Where(g => g.transform.parent == null).ToList())
            Object.DontDestroyOnLoad(holder);
    }

    /// <summary>A module asset by its name, e.g. "Burn_2" (null if none).</summary>
    public static ModulePrototype Module(string name) => Modules.Find(m => m.name == name);

    public static Basis Basis(string name) => Bases.Find(b => b.name == name);

    static void CreateAssets()
    {
        Elements = Enum.GetValues(typeof(ElementType)).Cast<ElementType>().Select(NewElement).ToList();
        Modules = ModuleKinds.SelectMany(k => Enumerable.Range(1, 5).Select(level => NewModule(k, level))).ToList();
        Bases = new[] { "BaseBasis", "Arrows", "Laser", "Rocket", "Gauss", "Mortar", "Disruptor" }.Select(NewBasis).ToList();
        Upgrades = new[] { NewUpgrade("Damage", 0.05f, 0, 0), NewUpgrade("Range", 0, 0.05f, 0), NewUpgrade("AtkSpeed", 0, 0, 0.05f) };
        Skills = Enum.GetValues(typeof(SkillType)).Cast<SkillType>().Select(NewSkill).ToList();
        BonusData = Named<DropAreaBonus>("DropAreaBonus");
        BonusData.DamageBonus = BonusData.AtkSpeedBonus = BonusData.RangeBonus = 0.2f;
        Chests = new List<Chest> { NewChest("SmallChest", 40, SizeOfTarget.SMALL, 1), NewChest("BigChest", 120, SizeOfTarget.BIG, 3) };
        Missions = Enumerable.Range(1, 4 * MissionsPerPlanet).Select(NewMission).ToList();
        Planets = Enumerable.Range(0, 4).Select(NewPlanet).ToList();
        Clips = ClipNames.Select(n => AudioClip.Create(n, 44100, 1, 44100, false)).ToList();
        StartModules = new List<string> { "DamageUp_1", "RangeUp_1", "AttackSpeedUp_1", "Burn_1" };
    }

    static T Named<T>(string name) where T : ScriptableObject
    {
        T asset = ScriptableObject.CreateInstance<T>();
        asset.name = name;
        return asset;
    }

    /// <summary>What the units (Element_None) take by the attacker's element: None, Air, Fire, Water, Earth.</summary>
    static readonly float[] NoneTakes = { 1f, 1.2f, 0.9f, 1.1f, 0.8f };

    /// <summary>
    /// DamageK is indexed by the attacker's element: Element_None (the units') as NoneTakes; an element takes double from its
    /// opposite, half from itself, 1 from the others.
    /// </summary>
    static Element NewElement(ElementType type)
    {
        Element e = Named<Element>("Element_" + type);
        e.EType = type;
        e.DamageK = Enum.GetValues(typeof(ElementType)).Cast<ElementType>().Select(atk => type == ElementType.None ? NoneTakes[(int)atk]
            : atk == ElementType.None ? 1f : atk == Element.GetOppositeElement(type) ? 2f : atk == type ? 0.5f : 1f).ToArray();
        if (type != ElementType.None) e.DamageBonus = e.AtkSpeedBonus = e.CostBonus = 0.1f;
        return e;
    }

    /// <summary>Bonus fields grow with the level; lists of bonuses by the other module's level get nine entries.</summary>
    static ModulePrototype NewModule(Type kind, int level)
    {
        ModulePrototype m = (ModulePrototype)ScriptableObject.CreateInstance(kind);
        m.name = kind.Name + "_" + level;
        m.level = level;
        m.AddOnCost = 0.1f * level;
        m.SelfStackPercent = 0.5f;
        if (m is DamageUp || m is DamageAura) m.TowerDamageBonus = 0.1f * level;
        if (m is RangeUp) m.TowerRangeBonus = 0.1f * level;
        if (m is AttackSpeedUp) m.TowerAtkSpeedBonus = 0.1f * level;
        if (m is AOEUp) m.TowerAOEBonus = 0.1f * level;
        if (m is AOEOnKillModule blast) blast.AOE = 2 + level;
        for (Type t = kind; t != typeof(ModulePrototype); t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                if (f.FieldType == typeof(float[])) f.SetValue(m, Enumerable.Range(0, 9).Select(i => 1.1f + 0.1f * i).ToArray());
                else if (f.Name == "Duration" && f.FieldType == typeof(float)) f.SetValue(m, 1f + level);
                else if (f.Name.EndsWith("Percentage") && f.FieldType == typeof(float)) f.SetValue(m, 0.1f * level);
                else if (f.Name == "Duration" && f.FieldType == typeof(int)) f.SetValue(m, 1 + level);
            }
        return m;
    }

    /// <summary>Tables by tower level (index 0 is level 0), long enough for five levels.</summary>
    static Basis NewBasis(string name)
    {
        Basis b = Named<Basis>(name);
        b.Name = name;
        b.BaseDamage = 10;
        b.BaseAttackSpeed = 100;
        b.BaseRange = 8;
        b.BaseAOE = name == "Mortar" || name == "Rocket" ? 2 : 0;
        b.BaseTotalCost = new[] { 30, 60, 100, 150, 210, 280 };
        b.BaseDmgInc = new[] { 1f, 1f, 1.5f, 2f, 2.5f, 3f };
        b.BaseASInc = new[] { 1f, 1f, 1.1f, 1.2f, 1.3f, 1.4f };
        b.BaseRangeInc = new[] { 1f, 1f, 1.05f, 1.1f, 1.15f, 1.2f };
        return b;
    }

    /// <summary>One value a rarity: Common, Rare, Legendary.</summary>
    static Upgrade NewUpgrade(string name, float damage, float range, float speed)
    {
        Upgrade u = Named<Upgrade>(name);
        u.Damage = new[] { damage, damage * 2, damage * 4 };
        u.Range = new[] { range, range * 2, range * 4 };
        u.AtkSpeed = new[] { speed, speed * 2, speed * 4 };
        return u;
    }

    static SkillData NewSkill(SkillType type)
    {
        SkillData s = Named<SkillData>("Skill_" + type);
        s.type = type;
        s.missionToOpen = (int)type;
        for (int level = 0; level < 5; level++)
            s.DataItems.Add(new SkillData.DataItem { Cost = 100 * (level + 1), Factor = 1.5f + 0.25f * level, Duration = 7 + level });
        return s;
    }

    static Chest NewChest(string name, int cost, SizeOfTarget size, int maxLevel)
    {
        Chest c = Named<Chest>(name);
        c.CrystalCost = cost;
        c.Size = size;
        c.Dust = cost * 2;
        // A chest with fixed modules is a tower's chest: its sprite names the tower (ChestsInShop reads it as a TowerType).
        if (size == SizeOfTarget.BIG) { c.Chest_sprite_name = nameof(TowerType.Mortar); c.modules.Add(new EstablishedModulesData { ModuleName = "Burn", startLevel = 1, endLevel = maxLevel }); }
        c.randomModules.Add(new RandomModulesData { randomChestType = RandomChestType.RandomStable, Count = maxLevel, startLevel = 1, endLevel = maxLevel });
        return c;
    }

    static Mission NewMission(int level)
    {
        Mission m = Named<Mission>("Mission_" + level);
        m.Level = level;
        m.LevelName = "Level_" + level;
        m.levelRace = new[] { MapRaceType.Terran, MapRaceType.Zerg, MapRaceType.Protos, MapRaceType.Terran }[(level - 1) / MissionsPerPlanet];
        m.StartEnergy = 90 + 5 * level;
        m.modules.Add(ModuleKinds[level % ModuleKinds.Length].Name + "_1");
        return m;
    }

    static PlanetSciptableObject NewPlanet(int index)
    {
        PlanetSciptableObject p = Named<PlanetSciptableObject>("Planet_" + index);
        p.PlanetIndex = index;
        p.PlanetRace = new[] { Race.TERRAN, Race.ZERG, Race.PROTOS, Race.TERRAN }[index];
        p.MissionsStats = Missions.Skip(index * MissionsPerPlanet).Take(MissionsPerPlanet).ToArray();
        p.Positions = p.MissionsStats.Select((m, i) => new Vector3(100 * i, 50 * (i % 2), 0)).ToArray();
        p.LinePosition = new MissionLinePosition[MissionsPerPlanet];
        return p;
    }
}
