/*
 * Builds the main menu scene as a tree under a MenuPanelManager object. Each panel is created as a
 * child named after the manager's field and stored in that field by reflection, then its parts,
 * lists of numbered presenters and tap handlers are added. Links are set by hand before
 * SceneKit.Fill is called on an object, and fields the code did not set are read only after that
 * Fill. Counts come from GameData, Prefabs and LevelsData. Taps are SimpleButton components
 * calling the panels' methods, and MenuServicePanels.Configure runs last on the finished tree.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using I2.Loc;
using UnityEngine;

/// <summary>
/// MainMenuScene (build index 1): the panel manager, its panels with their grids and buttons. A button a player
/// taps is an object with a clear name carrying a SimpleButton that calls what the editor's link called.
/// </summary>
public static class MenuScene
{
    /// <summary>
    /// Field adds DeclaredOnly to these flags and walks the base types itself.
    /// </summary>
    const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    public static void Build()
    {
        // All twelve panels are created and stored before SceneKit.Fill(manager), so those fields
        // are set when the manager is filled.
        MenuPanelManager manager = new GameObject("MenuPanelManager").AddComponent<MenuPanelManager>();
        Transform root = manager.transform;
        MapPanel map = Panel<MapPanel>(manager, "mapPanel");
        TopFixedPanel top = Panel<TopFixedPanel>(manager, "topPanel");
        PlanetPanel planet = Panel<PlanetPanel>(manager, "planetPanel");
        ShopPanel shop = Panel<ShopPanel>(manager, "shopPanel");
        ModuleActionPanel lab = Panel<ModuleActionPanel>(manager, "moduleActionPanel");
        SkillPanel skills = Panel<SkillPanel>(manager, "skillPanel");
        PrototypePanel prototypes = Panel<PrototypePanel>(manager, "prototypePanel");
        KnowledgePanel knowledge = Panel<KnowledgePanel>(manager, "encyclopediaPanel");
        PrototypeInfoPanel info = Panel<PrototypeInfoPanel>(manager, "prototypeInfoPanel");
        SelectUpgradePanel upgrades = Panel<SelectUpgradePanel>(manager, "selectUpgradePanel");
        GiftPanel gift = Panel<GiftPanel>(manager, "giftPanel");
        SelectComboPanel combos = Panel<SelectComboPanel>(manager, "selectComboPanel");
        // These two are children of the root but go into no manager field; their links are set
        // further down.
        ConfirmPanel confirm = Make<ConfirmPanel>("ConfirmPanel", root);
        TimeChestPresenter freeChest = Make<TimeChestPresenter>("FreeChest", root);
        SceneKit.Fill(manager);

        // Map: one presenter a planet; a tap reaches a planet only while its collider is on (NGUI's camera).
        var planets = GameData.Planets.Select((p, i) => Make<PlanetPresenter>("Planet" + i, map.transform)).ToList();
        map.missions = planets;
        foreach (PlanetPresenter p in planets)
        {
            // IndexOf gives the presenter's position, so Planet2 gets GameData.Planets[2].
            p.stats = GameData.Planets[planets.IndexOf(p)];
            // An empty list, set before Fill.
            Set(p, "changeColorItem", new List<UIWidget>());
            SceneKit.Fill(p);
            // The collider is looked up and tested at tap time, so a planet whose collider is off
            // ignores the tap.
            Tap(p.gameObject, p.name, () => { if (Get<Collider>(p, "myCollider").enabled) map.OnPlanetClick(p); });
        }
        SceneKit.Fill(map);
        // The world switch sprite is not set by hand, so it is read after Fill(map).
        Tap(Get<UISprite>(map, "changeWorldButton").gameObject, "ChangeWorldButton", map.ChangeWorldClick);
        // Five buttons directly under the root, each showing one panel through the manager.
        Button(root, "ShopButton", () => manager.ShowPanel(shop));
        Button(root, "LabButton", () => manager.ShowPanel(lab));
        Button(root, "SkillsButton", () => manager.ShowPanel(skills));
        Button(root, "PrototypesButton", () => manager.ShowPanel(prototypes));
        Button(root, "KnowledgeButton", () => manager.ShowPanel(knowledge));

        // Planet: the mission markers, the mission card and its start button.
        Set(planet, "missionViewPool", Many<MissionView>(planet, "Mission", GameData.MissionsPerPlanet, 1).ToList());
        // Each of the ten markers gets star1 to star3, filled at depth 0.
        foreach (MissionView view in Get<List<MissionView>>(planet, "missionViewPool"))
            Set(view, "stars", Many<UISprite>(view, "star", 3, 0));
        SceneKit.Fill(planet);
        // missionDesc is not set by hand, so it is read after Fill(planet).
        MissionDescription card = Get<MissionDescription>(planet, "missionDesc");
        Button(card.transform, "StartMissionButton", card.StarMission);
        Tap(Get<GameObject>(planet, "backButton"), "PlanetBackButton", planet.ExitClick);

        // Shop and its tabs (the tabs' links to the shop, its chest window and the free chest set before filling).
        ChestInfoPanel chestInfo = Sub<ChestInfoPanel>(shop, "chestInfoPanel");
        ChestsInShop chests = Sub<ChestsInShop>(shop, "allChestsGo");
        DustInShop dust = Sub<DustInShop>(shop, "allDustsGO");
        MetamaterialsInShop metamaterials = Sub<MetamaterialsInShop>(shop, "allMetamaterialssGO");
        BlueprintsInShop blueprints = Sub<BlueprintsInShop>(shop, "allBlueprintsGO");
        // Every tab gets its shop link before any of them is filled.
        foreach (Component tab in new Component[] { chests, dust, metamaterials, blueprints })
            Set(tab, "shopPanel", shop);
        Set(chests, "chestInfoPanel", chestInfo);
        Set(chests, "timer", freeChest);
        // The grid sits on the chests tab's own object.
        Set(chests, "grid", chests.gameObject.AddComponent<UIGrid>());
        foreach (Component tab in new Component[] { chestInfo, chests, dust, metamaterials, blueprints })
            SceneKit.Fill(tab);
        // ShopModLevel1 to ShopModLevel5, filled at depth 1 like the shop itself below.
        Set(shop, "modLevelSelecters", Many<ModLevelSelecter>(shop, "ShopModLevel", 5, 1));
        SceneKit.Fill(shop, 1);
        foreach (ModLevelSelecter level in Get<ModLevelSelecter[]>(shop, "modLevelSelecters"))
        {
            // The label shows the name's suffix: "ShopModLevel3" gives "3".
            Get<UILabel>(level, "label").text = level.name.Substring("ShopModLevel".Length);
            // Each iteration's lambda captures its own loop variable, so each selector passes
            // itself.
            Tap(level.gameObject, level.name, () => shop.ModLevelSelecterClick(level));
        }
        Get<UIPanel>(shop, "gridsPanel").gameObject.AddComponent<UIScrollView>();
        Tap(Get<LongButton>(shop, "buyModButton").gameObject, "BuyModuleButton", shop.OnBuyModuleClick);
        // The shop's selector gets 60 presenters, the prototype and lab selectors 30.
        Selector(Get<SelectModHelper>(shop, "modSelecter"), "ShopMod", 60);
        // The tab fields have different types, so each is read as Component for its GameObject.
        foreach (var (field, name, click) in new (string, string, EventDelegate.Callback)[] {
            ("moduleButton", "ShopModulesTab", shop.OnModulesButtonClick), ("crystalButton", "ShopCrystalsTab", shop.OnCrystalButtonClick),
            ("chestsButton", "ShopChestsTab", shop.OnChestButtonClick), ("metamaterialsButton", "ShopMetamaterialsTab", shop.OnMetamaterialsButtonClick),
            ("dustButton", "ShopDustTab", shop.OnDustButtonClick), ("powerupButton", "ShopPowerupsTab", shop.OnPowerupButtonClick),
            ("blueprintButton", "ShopBlueprintsTab", shop.OnBlueprintButtonsClick) })
            Tap(Get<Component>(shop, field).gameObject, name, click);
        Close(manager, shop);

        // allCrystalsGO is not created by Sub, so it comes from Fill(shop, 1).
        CrystalsInShop crystals = Get<CrystalsInShop>(shop, "allCrystalsGO");
        SingleGoodsPresenter[] packs = Many<SingleGoodsPresenter>(crystals, "Crystals", 6, 1);
        Set(crystals, "crystals", packs);
        for (int i = 0; i < packs.Length; i++)
            Tap(packs[i].gameObject, packs[i].name, (EventDelegate.Callback)Delegate.CreateDelegate(typeof(EventDelegate.Callback), crystals, "Crystal" + (i + 1) + "Click"));

        // Goods makes Dust1 to Dust3; the two arrays below hold three values each, as many as
        // there are goods.
        Goods(dust, "dusts", "Dust", dust.TackeDust);
        Set(dust, "SpendCrystals", new[] { 10, 40, 90 });
        Set(dust, "TakeDust", new[] { 100, 500, 1200 });
        Goods(metamaterials, "metamaterials", "Metamaterials", metamaterials.TackeGold);
        Set(metamaterials, "SpendCrystals", new[] { 10, 40, 90 });
        Set(metamaterials, "TakeGold", new[] { 500, 2500, 6000 });
        // Read after Fill(shop, 1); each of Powerup1 to Powerup3 is bound to its own handler.
        PowerupInShop powerups = Get<PowerupInShop>(shop, "allPowerUpsGO");
        SingleGoodsPresenter[] batteries = Many<SingleGoodsPresenter>(powerups, "Powerup", 3, 1);
        Set(powerups, "powerUps", batteries);
        Tap(batteries[0].gameObject, "Powerup1", powerups.PowerupSmallClick);
        Tap(batteries[1].gameObject, "Powerup2", powerups.PowerupMediumClick);
        Tap(batteries[2].gameObject, "Powerup3", powerups.PowerupBigClick);
        // One blueprint view per combo in Prefabs.Combos, stored in views, each with sprites mod1
        // to mod5.
        foreach (BlueprintView view in Many<BlueprintView>(blueprints, "Blueprint", Prefabs.Combos.Count, 1, "views"))
        {
            Set(view, "modSprites", Many<UISprite>(view, "mod", 5, 0));
            Tap(view.gameObject, view.name, () => blueprints.OnBluePrintClick(view));
        }

        // Chests: the paid ones in the shop, the free one on the map.
        List<Chest> small = Sized(SizeOfTarget.SMALL), normal = Sized(SizeOfTarget.MEDIUM), big = Sized(SizeOfTarget.BIG);
        // GameData has one SMALL and one BIG chest and none MEDIUM, so normal falls back to the
        // whole list and normal[0] is SmallChest.
        Set(chests, "baseChest", new[] { small[0], normal[0], big[0] });
        Set(chests, "chestsSmall", small);
        Set(chests, "chestsNormal", normal);
        Set(chests, "chestsBig", big);
        Set(chests, "datesChest", new List<ChestAtDate>());
        chests.GenerateRandomChest();
        foreach (ChestShopPresenter view in Many<ChestShopPresenter>(chests, "Chest", 6, 1, "chests"))
        {
            // Each of the six presenters gets three texture arrays of length 3, holding nulls.
            Set(view, "chests", new Texture[3]);
            Set(view, "whiteG", new Texture[3]);
            Set(view, "colorG", new Texture[3]);
            Tap(view.gameObject, view.name, () => chests.ClickOnChest(view));
        }
        Tap(Get<LongButton>(chestInfo, "buyButton").gameObject, "ChestBuyButton", chestInfo.BuyButtonClick);
        Tap(Get<Collider>(chestInfo, "exitCollider").gameObject, "ChestInfoClose", () => chestInfo.Hide());
        Set(freeChest, "chests20", normal);
        Set(freeChest, "chests10", small);
        Set(freeChest, "buffChest", big[0]);
        // The update panel is read from the manager's field, so it depends on Fill(manager) above.
        Set(freeChest, "sourceForUpdateDate", Get<AppUpdatePanel>(manager, "appUpdatePanel"));
        SceneKit.Fill(freeChest);

        // Prototypes: the five towers, a tower's slots and module selector, its upgrades and combos.
        Set(prototypes, "prototypeInfoPanel", info);
        // Each preview's four fields get five objects each, such as crackSprites1 to
        // crackSprites5: plain GameObjects for crackSprites, labels for modsLevels, sprites for
        // the rest. The object cast lets the conditional join the three array types.
        foreach (PrototypePreview preview in Many<PrototypePreview>(prototypes, "Prototype", 5, 1, "prototypePreviews"))
            foreach (string field in new[] { "modsLevels", "modsFrames", "modsImages", "crackSprites" })
                Set(preview, field, field == "crackSprites" ? (object)Many(preview, field, 5)
                    : field == "modsLevels" ? Many<UILabel>(preview, field, 5, 0) : Many<UISprite>(preview, field, 5, 0));
        SceneKit.Fill(prototypes);
        Close(manager, prototypes);
        // The info panel's links are set before its slots are made and it is filled.
        Set(info, "sup", upgrades);
        Set(info, "encyclopediaPanel", knowledge);
        Set(info, "selectComboPanel", combos);
        foreach (RoundButtonForModule slot in Many<RoundButtonForModule>(info, "Slot", 5, 1, "myModules"))
            Tap(slot.gameObject, slot.name, () => info.OnModClick(slot));
        SceneKit.Fill(info);
        Selector(Get<SelectModHelper>(info, "modSelecter"), "ProtoMod", 30);
        Tap(Get<LongButton>(info, "upgradeButton").gameObject, "ProtoUpgradeButton", info.OnUpgradeButtonClick);
        Button(info.transform, "ProtoCombosButton", info.ShowCombos);
        Button(info.transform, "ProtoElementButton", info.ShowEncyclopedia);
        Close(manager, info);
        foreach (UpgradeView view in Many<UpgradeView>(upgrades, "Upgrade", 3, 1, "upgradeViews"))
            Tap(view.gameObject, view.name, () => upgrades.OnUpgradeClick(view));
        SceneKit.Fill(upgrades);
        Tap(Get<LongButton>(upgrades, "upgradeButton").gameObject, "UpgradeBuyButton", upgrades.OnUpgradeButtonClick);
        Tap(Get<LongButton>(upgrades, "rerollButton").gameObject, "RerollButton", upgrades.OnRerollClick);
        Close(manager, upgrades);
        Set(combos, "pip", info);
        // One combo view per combo; insertButton comes from filling the view at depth 1 inside
        // Many.
        foreach (ComboSelectorView view in Many<ComboSelectorView>(combos, "Combo", Prefabs.Combos.Count, 1, "comboViews"))
        {
            Set(view, "modSprites", Many<UISprite>(view, "mod", 5, 0));
            Tap(Get<LongButton>(view, "insertButton").gameObject, "Insert" + view.name, () => combos.OnComboClick(view));
        }
        SceneKit.Fill(combos);
        Close(manager, combos);

        // Laboratory: fusion, atomize, stabilize, each run by a button held for its time (the host's press and release).
        Set(lab, "shopPanel", shop);
        // Each of these fields gets a one-element array, such as hideItemsWhenFuse1.
        foreach (string field in new[] { "hideItemsWhenFuse", "hideItemsWhenAtomize", "hideItemsWhenStable" })
            Set(lab, field, Many(lab, field, 1));
        SceneKit.Fill(lab, 1);
        Selector(Get<SelectModHelper>(lab, "modSelecter"), "LabMod", 30);
        Tap(Get<UISprite>(lab, "craftButton").gameObject, "LabFusionTab", () => lab.OnCraftButtonClick());
        Tap(Get<UISprite>(lab, "recycleButton").gameObject, "LabAtomizeTab", lab.OnRecycleButtonClick);
        Tap(Get<UISprite>(lab, "stabilizationButton").gameObject, "LabStabilizeTab", lab.OnStabilizationButtonClick);
        foreach (var (field, name) in new[] { ("mod1Slot", "LabSlot1"), ("mod2Slot", "LabSlot2") })
        {
            ModulePresenterOnLaboratory slot = Get<ModulePresenterOnLaboratory>(lab, field);
            Tap(slot.gameObject, name, () => lab.OnModSlotClick(slot));
        }
        Tap(Get<ModulePresenterOnLaboratory>(lab, "atomizeModSlot").gameObject, "LabAtomizeSlot", lab.OnAtomizeModSlotClick);
        Tap(Get<ModulePresenterOnLaboratory>(lab, "stableSlot").gameObject, "LabStableSlot", lab.OnStabilizationModClick);
        foreach (var (field, name, click) in new (string, string, EventDelegate.Callback)[] {
            ("fusionLongButton", "FusionButton", lab.OnFusionButtonClick), ("atomizeLongButton", "AtomizeButton", lab.OnAtomizeButtonClick),
            ("stableLongButton", "StabilizeButton", lab.OnStableButtonClick) })
        {
            // The hold buttons come from Fill(lab, 1); they are renamed and get the callback on
            // their own onClick, with no SimpleButton added.
            LongClickButton hold = Get<LongClickButton>(lab, field);
            hold.name = name;
            hold.onClick.Add(new EventDelegate(click));
        }
        Close(manager, lab);

        // Skills: the buttons' names tell the skill.
        Set(skills, "shopPanel", shop);
        foreach (var (field, name) in new[] { ("ddButton", "skill_dd"), ("energyButton", "skill_energy"), ("stunButton", "skill_stun") })
        {
            // Each skill button is made, filled and stored before Fill(skills), and its tap passes
            // the button itself.
            RoundButtonForSkill button = Make<RoundButtonForSkill>(name, skills.transform);
            SceneKit.Fill(button);
            Set(skills, field, button);
            Tap(button.gameObject, name, () => skills.SkillButtonClick(button));
        }
        SceneKit.Fill(skills);
        Tap(Get<LongButton>(skills, "upgradeButton").gameObject, "SkillUpgradeButton", skills.UpgradeButtonClick);
        Tap(Get<LongButton>(skills, "useButton").gameObject, "SkillUseButton", skills.UseButtonClick);
        Close(manager, skills);

        // Encyclopedia: a menu a type, a group a kind of entry, an item an entry's term.
        Menu(knowledge, "modulesMenu", new[] { new[] { "Encyclopedia/About_modules" },
            GameData.Modules.Select(m => "Modules/module_title_" + ModImageFiller.GetClearModuleName(m.name)).Distinct().ToArray() });
        // Towers, then the elements' pages a prototype's element button opens (the icon's sprite name, lower case).
        Menu(knowledge, "towersMenu", new[] { Enum.GetNames(typeof(TowerType)).Select(t => "Encyclopedia/Towername_" + t).ToArray(),
            Enum.GetNames(typeof(ElementType)).Select(e => "Encyclopedia/Element_" + e.ToLower()).ToArray() });
        // Enemies: an entry a unit model the levels spawn (SpawnManager opens it), then the map objects DataHolder opens by level.
        Menu(knowledge, "enemiesMenu", new[] { LevelsData.Units.Select(u => "Encyclopedia/Unitname_" + u.model).Distinct().ToArray(),
            new[] { "Terrandoors", "Terranrooms", "Terrangun", "Eclipse", "Sandstorm", "Electromagneticstorm", "SimpleTeleport",
                "ShieldGate", "SpeedBlocks", "CloneTeleport", "RankGate" }.Select(o => "Encyclopedia/Mapobject_" + o)
                .Append("Encyclopedia/About_protos_shields").ToArray() });
        // The three menus are in place before the panel is filled.
        SceneKit.Fill(knowledge);
        // An element's page: one percent a DamageK entry, an attacker's element each.
        EncyclopediaTowerDesc towersDesc = Get<EncyclopediaTowerDesc>(knowledge, "towersDesc");
        // One label per ElementType value, percent1 onward, under the elementsDesc object of the
        // filled description.
        Set(towersDesc, "percents", Many<UILabel>(Get<GameObject>(towersDesc, "elementsDesc").transform, "percent", Enum.GetNames(typeof(ElementType)).Length, 0));
        foreach (var (field, name) in new[] { ("modulesButton", "KnowledgeModulesTab"), ("towersButton", "KnowledgeTowersTab"), ("enemiesButton", "KnowledgeEnemiesTab") })
        {
            UIWidget tab = Get<UIWidget>(knowledge, field);
            Tap(tab.gameObject, name, () => knowledge.OnTopButtonClick(tab));
        }
        Close(manager, knowledge);

        // Gift and confirm windows, the top panel.
        SceneKit.Fill(gift);
        Button(gift.transform, "GiftOkButton", gift.ConfirmClick);
        SceneKit.Fill(confirm);
        // Both confirm buttons sit under the window object, not the panel's own object.
        Button(Get<GameObject>(confirm, "windowObject").transform, "ConfirmYesButton", confirm.OnYesClick);
        Button(Get<GameObject>(confirm, "windowObject").transform, "ConfirmNoButton", confirm.NoButtonClick);
        SceneKit.Fill(top);

        MenuServicePanels.Configure(manager);
    }

    /// <summary>A panel of the manager under its field's name, its links still empty.</summary>
    static T Panel<T>(MenuPanelManager manager, string field) where T : Component
    {
        return Sub<T>(manager, field);
    }

    /// <summary>The chests of a size (all of them if none has it).</summary>
    static List<Chest> Sized(SizeOfTarget size)
    {
        List<Chest> chests = GameData.Chests.Where(c => c.Size == size).ToList();
        // The fallback returns the GameData.Chests list itself, not a copy.
        return chests.Count > 0 ? chests : GameData.Chests;
    }

    /// <summary>A part of owner under its field's name, its links still empty.</summary>
    static T Sub<T>(Component owner, string field) where T : Component
    {
        // The object is named after the field, such as "shopPanel", and stored in it before any
        // Fill.
        T part = Make<T>(field, owner.transform);
        Set(owner, field, part);
        return part;
    }

    static T Make<T>(string name, Transform parent) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        // Unlike BattleScene's Add, this always adds a new component.
        return go.AddComponent<T>();
    }

    /// <summary><paramref name="count"/> objects with T named prefix1, prefix2... under owner, filled; stored in owner's field if given.</summary>
    static T[] Many<T>(Component owner, string prefix, int count, int depth, string field = null) where T : Component
    {
        // Names count from 1, so "Chest" with 6 gives Chest1 to Chest6; each is filled at the
        // given depth before being stored.
        T[] items = Enumerable.Range(1, count).Select(i => Make<T>(prefix + i, owner.transform)).ToArray();
        foreach (T item in items) SceneKit.Fill(item, depth);
        if (field != null) Set(owner, field, items);
        return items;
    }

    static GameObject[] Many(Component owner, string prefix, int count)
    {
        // Bare GameObjects with no component and no Fill.
        return Enumerable.Range(1, count).Select(i => { var go = new GameObject(prefix + i); go.transform.SetParent(owner.transform, false); return go; }).ToArray();
    }

    /// <summary>Three goods of a shop tab, each tap handing itself to the tab.</summary>
    static void Goods(Component tab, string field, string prefix, Action<SingleGoodsPresenter> click)
    {
        foreach (SingleGoodsPresenter goods in Many<SingleGoodsPresenter>(tab, prefix, 3, 1, field))
            Tap(goods.gameObject, goods.name, () => click(goods));
    }

    /// <summary>A module selector's presenters (the shop's list shows every module kind at once).</summary>
    static void Selector(SelectModHelper selector, string prefix, int count)
    {
        // allElements holds count presenters; towerElements always five, such as ShopModInTower1.
        Set(selector, "allElements", Many<ModulePresenterInShop>(selector, prefix, count, 0).ToList());
        Set(selector, "towerElements", Many<ModulePresenterInShop>(selector, prefix + "InTower", 5, 0).ToList());
    }

    /// <summary>An encyclopedia menu: a group an array of terms, an item a term (named Entry_ and the term's last part).</summary>
    static void Menu(KnowledgePanel knowledge, string field, string[][] groups)
    {
        EncyclopediaRightMenu menu = Make<EncyclopediaRightMenu>(field, knowledge.transform);
        Set(knowledge, field, menu);
        // Groups are numbered from 0 (modulesMenuGroup0); items are filled first, then their
        // group, then the menu.
        Set(menu, "groups", groups.Select((terms, g) =>
        {
            EncyclopediaGroup group = Make<EncyclopediaGroup>(field + "Group" + g, menu.transform);
            Set(group, "childrens", terms.Select(term =>
            {
                // The name keeps the text after the last '/', so "Encyclopedia/About_modules"
                // gives Entry_About_modules; a term without '/' is kept whole, as LastIndexOf
                // returns -1.
                EncyclopediaMenuItem item = Make<EncyclopediaMenuItem>("Entry_" + term.Substring(term.LastIndexOf('/') + 1), group.transform);
                SceneKit.Fill(item);
                // myLoc exists only after the item's Fill, and then takes the full term.
                Get<Localize>(item, "myLoc").mTerm = term;
                return item;
            }).ToArray());
            SceneKit.Fill(group);
            return group;
        }).ToArray());
        SceneKit.Fill(menu);
    }

    /// <summary>The panel's exit collider closes it through the manager.</summary>
    static void Close(MenuPanelManager manager, IPanelControl panel)
    {
        Component c = (Component)panel;
        // The tap object is renamed from the panel's type, such as ShopPanelClose; exitCollider
        // must come from the panel's earlier Fill.
        Tap(Get<Collider>(c, "exitCollider").gameObject, c.GetType().Name + "Close", () => manager.ClosePanel(panel));
    }

    static GameObject Button(Transform parent, string name, EventDelegate.Callback click)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        Tap(go, name, click);
        return go;
    }

    static void Tap(GameObject go, string name, EventDelegate.Callback click)
    {
        // Tap renames the object it is given, so a filled sprite takes the new name; each call
        // adds another SimpleButton.
        go.name = name;
        go.AddComponent<SimpleButton>().onClick.Add(new EventDelegate(click));
    }

    static FieldInfo Field(Type type, string name)
    {
        // The type itself is checked first, then each base type with DeclaredOnly, so a private
        // field of a base class is found; a name on none of them throws ArgumentException.
        for (; type != null; type = type.BaseType)
            if (type.GetField(name, Fields | BindingFlags.DeclaredOnly) is FieldInfo f) return f;
        throw new ArgumentException("no field " + name);
    }

    /// <summary>
    /// The value is cast to T, so a value of another type throws InvalidCastException.
    /// </summary>
    static T Get<T>(object owner, string field) => (T)Field(owner.GetType(), field).GetValue(owner);

    static void Set(object owner, string field, object value) => Field(owner.GetType(), field).SetValue(owner, value);
}
