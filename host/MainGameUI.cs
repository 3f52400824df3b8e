// MainGame setup, part: UI. One overlay canvas (1242 x 2208 reference units scaled to the screen)
// holding UI_Manager, the HUD (UI_MainGame: top bar, sea and island canvases, down menu), the
// formation screen, the world map, the popups, the touch pad, the HP bar and fishing icon layers, the
// tutorial panel and the black screen. Parts are placed here; Wire fills the rest of each script's
// fields (see MainGameUIKit.cs). Popups start hidden; panels that need the player ship start hidden.
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

public static partial class Scenes
{
    static void MainGameUI(MainGameRefs r)
    {
        uiParts.Clear();
        var canvas = Root("Canvas");
        var rect = canvas.AddComponent<RectTransform>();
        rect.sizeDelta = new Vector2(1242, 2208);
        rect.localScale = Vector3.one * (Screen.width / 1242f);
        rect.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        canvas.AddComponent<Canvas>();
        var ui = r.uiManager = (UI_Manager)AddUI(canvas, typeof(UI_Manager));
        uiParts[typeof(UI_Manager)] = ui;
        Set(ui, "canvasRaycaster", canvas.AddComponent<GraphicRaycaster>());

        // Scene managers the UI relies on, unless the managers' part placed them.
        if (!Has<OrientationCheck>()) Part<OrientationCheck>(canvas, "Orientation");
        if (!Has<UI_GeneratorManager>()) Part<UI_GeneratorManager>(canvas, "GeneratorManager");
        if (!Has<UI_ExploreManager>()) Part<UI_ExploreManager>(canvas, "ExploreManager");
        if (!Has<HpBarManager>()) Part<HpBarManager>(canvas, "HpBars");
        if (!Has<FishingIconManager>()) Part<FishingIconManager>(canvas, "FishingIcons");

        // The touch pad wakes before the panel that hides it.
        var touch = U(canvas, "Touch");
        Set(ui, "touchPanel", touch);
        Part<TouchPad>(touch, "TouchPad");
        Part<TouchPanel>(touch, "TouchPanel");

        var game = U(canvas, "Game");
        Set(ui, "gameCanvas", game.AddComponent<CanvasGroup>());
        var main = Part<UI_MainGame>(game, "MainGame");
        var hud = main.gameObject;
        var buttons = HudTop(ui, main, hud);
        HudSea(ui, main, hud);
        var setSail = HudIsland(ui, main, hud);
        Set(ui, "tutorialPlayingInActiveButtons", buttons.Append(setSail).ToArray());
        DownMenu(ui, hud, r);
        // The developer panel that jumps to a cube and world typed into its two fields.
        var changer = Part<WorldChanger>(canvas, "WorldChanger");
        Part<UI_FormationMenu>(hud, "FormationMenu");
        Part<HealSpeech>(hud, "HealSpeech", false);
        Part<UI_IslandStatus>(hud, "IslandStatus", false);
        Part<UI_PatrolCombatStatus>(hud, "PatrolStatus", false);
        // The gate panel: the count of the fleet while it sails, then the cleared sign in its place.
        var gatePanel = Part<UI_GateEnemyStatus>(hud, "GateStatus", false);
        var notClear = U(gatePanel.gameObject, "NotClear");
        Set(gatePanel, "notClearObj", notClear);
        Set(gatePanel, "leftCountText", U(notClear, "LeftCount").AddComponent<Text>());
        Set(gatePanel, "clearObj", Label(U(gatePanel.gameObject, "Clear", false), "Label", "ui_gate_clear").transform.parent.gameObject);
        var fly = U(hud, "NewRewardBox", false);
        Set(main, "rewardboxTrans", fly.transform);
        Set(main, "boxImage", U(fly, "Box").AddComponent<Image>());
        Set(main, "boxLevel", U(fly, "Level").AddComponent<Text>());
        var formation = Part<UI_Formation>(game, "Formation", false);
        formation.invenShipSlotManager = Part<UI_InvenShipSlotManager>(formation.gameObject, "Ships");

        var map = Part<UI_WorldMap>(canvas, "WorldMap", false);
        var pivot = U(map.gameObject, "Pivot");
        Set(map, "pivotTrans", pivot.transform);
        Set(map, "objectsTrans", U(pivot, "Objects").transform);
        Set(map, "playerTrans", U(pivot, "Markers").transform);
        Label(map.gameObject, "Title", "ui_world_map");

        Popups(ui, main, canvas);
        Part<UI_Fog>(canvas, "Fog", false);
        var ink = Part<UI_KrakenInk>(canvas, "Ink", false);
        for (int i = 0; i < 3; i++) U(ink.gameObject, "Ink" + i).AddComponent<Image>();
        Set(ui, "inkObj", ink.gameObject);
        if (r.directionalLight != null) Set(ui, "directionalLight", r.directionalLight);

        // The tutorial panel, for the scene's TutorialManager (the managers' part may have placed it).
        var tutorial = InScene<TutorialManager>() ?? Part<TutorialManager>(canvas, "Tutorial");
        tutorial.panel = U(canvas, "TutorialPanel");
        tutorial.messageText = U(tutorial.panel, "Message").AddComponent<Text>();
        Set(tutorial, "rewardBoxTutorialParent", U(tutorial.panel, "RewardBoxPivot").transform);
        Set(tutorial, "rewardBoxOriginalParent", uiParts[typeof(UI_ChestPanel)].transform.parent);
        Set(tutorial, "tutorialGeneratorSlot", AddUI(U(tutorial.panel, "GeneratorSlot"), typeof(UI_GeneratorSlot)));

        var black = U(canvas, "Black");
        black.AddComponent<Image>().color = Color.black;
        Set(ui, "blackScreenImage", black.AddComponent<CanvasGroup>());
        var loading = U(black, "Loading");
        Label(loading, "Label", "ui_loading");
        Set(ui, "loadingObj", loading);

        Wire(canvas);
        // The thunder flash shows only while lightning strikes.
        ((Image)Get(ui, "thunderImage")).gameObject.SetActive(false);
        // The chest-full sign shows only when a chest finds every slot taken.
        ((GameObject)Get(uiParts[typeof(UI_ChestPanel)], "fullTextObj")).SetActive(false);
        foreach (var field in new[] { "cubeInputField", "worldInputField" }) ((InputField)Get(changer, field)).text = "1";
        Label((GameObject)Get(ui, "cloudFailPop"), "Message", "ui_cloud_fail");
        Label((GameObject)Get(ui, "cloudSuccessPop"), "Message", "ui_cloud_success");
        var mapPopup = (UI_WorldMapPopup)Get(map, "worldMapPopup");
        foreach (var (field, word) in new[] { ("setDestinationObj", "ui_set_destination"), ("cancelDestinationObj", "ui_cancel_destination"),
            ("teleportBtnObj", "ui_teleport"), ("teleportCantObj", "ui_teleport_cant") })
            Label((GameObject)Get(mapPopup, field), "Label", word);
        // Persistent listeners of the scene: closing the down menu brings the world light back, the
        // market's sliders refresh their amounts.
        var market = (UI_Market)uiParts[typeof(UI_Market)];
        ((UnityEngine.Events.UnityEvent)Get(uiParts[typeof(UI_MainUpgradeMenu)], "closeEvnets"))
            .AddListener(((UI_MainShipPanel)uiParts[typeof(UI_MainShipPanel)]).OriginalLightBack);
        ((Slider)Get(market, "woodSlider")).onValueChanged.AddListener(v => market.WoodRefresh());
        ((Slider)Get(market, "ironSlider")).onValueChanged.AddListener(v => market.IronRefresh());
    }

    /// <summary>Gold, diamonds, level, tickets, fleet size, menu, chests and store boxes.</summary>
    static Button[] HudTop(UI_Manager ui, UI_MainGame main, GameObject hud)
    {
        var top = U(hud, "Top");
        Set(ui, "topUIObj", top.transform);
        Money(top, "Gold", EMonenyType.gold);
        Money(top, "Diamond", EMonenyType.diamond);
        Part<LevelText>(top, "Level");
        Part<ResurrectionText>(top, "Tickets");
        var fleet = Part<LimitSubShipCountText>(top, "Fleet");
        Set(fleet, "myText", fleet.GetComponent<Text>());
        Set(main, "hpCanvas", U(top, "Hp").AddComponent<CanvasGroup>());
        var menu = Part<UI_MainMenu>(top, "MainMenu");
        Set(main, "mainMenuRect", menu.transform);
        var buttons = new[] { "Settings", "Mail", "Ships", "Crew" }.Select(n => Btn(menu.gameObject, n)).ToArray();
        Set(menu, "buttons", buttons);
        AddUI(buttons[3].gameObject, typeof(UI_SailorBtn));
        Set(ui, "rewardboxListObj", Part<UI_StoreGetRewardBox>(top, "StoreBoxes").gameObject);
        Part<UI_StoreGetCard>(top, "StoreCards");
        Part<UI_DoubleGet>(top, "DoubleGold");

        // Chest slots 1..3, then the free box (slot 0).
        var chest = Part<UI_ChestPanel>(top, "Chests");
        Set(ui, "rewardChestUITrans", chest.transform);
        var list = U(chest.gameObject, "List");
        Set(chest, "canvasGroup", list.AddComponent<CanvasGroup>());
        var boxes = Enumerable.Range(1, 4).Select(i =>
        {
            var box = Part<UI_ItemRewardBox>(list, i < 4 ? "Slot" + i : "FreeBox");
            box.boxSlotNumber = i % 4;
            return box;
        }).ToList();
        Set(chest, "freeBox", boxes[3]);
        Set(chest, "itemRewardBox", boxes.Take(3).ToList());
        return buttons;
    }

    static void Money(GameObject parent, string name, EMonenyType type)
    {
        Set(Part<MoneyText>(parent, name), "moneyType", type);
    }

    /// <summary>The canvas shown at sea (minimap, skills, passive-skill signs), and the bird offer beside it.</summary>
    static void HudSea(UI_Manager ui, UI_MainGame main, GameObject hud)
    {
        var sea = U(hud, "Sea");
        Set(main, "outIslandCanvas", sea.AddComponent<CanvasGroup>());
        var mini = Part<UI_MiniMapController>(sea, "MiniMap");
        Set(ui, "miniMapUIObj", mini.gameObject);
        Set(main, "minimapRect", mini.transform);
        var skills = Part<UI_SkillStatus>(sea, "Skills");
        Set(skills, "mySkills", new Skill[]
        {
            SkillButton<SkillMeteor>(skills.gameObject, "Meteor"),
            SkillButton<SkillSpark>(skills.gameObject, "Spark"),
            SkillButton<SkillWindblast>(skills.gameObject, "Windblast"),
        });
        // The bird offer counts its time in port too (UI_BirdChance), so it sits on the HUD; its button starts hidden.
        var birdChance = Part<UI_BirdChance>(hud, "BirdChance");
        var birdButton = U(birdChance.gameObject, "Button", false);
        Set(birdChance, "btnObj", birdButton);
        Set(birdChance, "btnCanvas", birdButton.AddComponent<CanvasGroup>());
        // The hazard signs, each plain [0] and avoided by the crew [1], hidden until a hazard is met.
        var passive = Part<UI_PassiveSkill>(sea, "PassiveSkill");
        foreach (var kind in new[] { "bushs", "fogs", "rocks" })
            Set(passive, kind, new[] { "", "_avoided" }.Select(s => Label(U(passive.gameObject, kind + s, false), "Label", "ui_hazard_" + kind + s).transform.parent.gameObject).ToArray());
    }

    /// <summary>A skill button with the children its inspector helper (AutoInspector) looks up by name.</summary>
    static Skill SkillButton<T>(GameObject parent, string name) where T : Skill
    {
        var skill = Part<T>(parent, name);
        var go = skill.gameObject;
        foreach (var n in new[] { "skill icon", "outline", "LockObj", "CanSkillActive" }) U(go, n).AddComponent<Image>();
        var tri = U(go, "triangle bg");
        foreach (var n in new[] { "tri icon", "tri outline", "tri duration" }) U(tri, n).AddComponent<Image>();
        var texts = new[] { "CoolTime Fill", "Skill duration" }.Select(n =>
        {
            var fill = U(go, n);
            fill.AddComponent<Image>();
            return U(fill, "Time").AddComponent<Text>();
        }).ToArray();
        typeof(Skill).GetMethod("AutoInspector", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(skill, null);
        Set(skill, "coolTimeText", texts[0]);
        Set(skill, "durationText", texts[1]);
        return skill;
    }

    /// <summary>The canvas shown while docked: island name, set sail, fleet HP, ships list or tips.</summary>
    static Button HudIsland(UI_Manager ui, UI_MainGame main, GameObject hud)
    {
        var island = U(hud, "Island", false);
        Set(main, "inIslandCanvas", island.AddComponent<CanvasGroup>());
        var setSail = Btn(island, "SetSail", "ui_set_sail");
        Set(main, "islandNameText", U(island, "IslandName").AddComponent<Text>());
        Part<UI_InIslandShipHealth>(island, "Health");
        Part<UI_ShipUpgrade>(island, "Upgrade");
        Part<UI_LimitShipBtn>(island, "FleetLimit");
        var ships = U(island, "Ships");
        Set(main, "shipsPanelCanvas", ships.AddComponent<CanvasGroup>());
        ui.shipPopupSlotManager = Part<UI_InvenShipSlotManager>(ships, "List");
        var tips = U(island, "Tips", false);
        Set(main, "tipsPanelCanvas", tips.AddComponent<CanvasGroup>());
        Part<UI_Tips>(tips, "Tip");
        return setSail;
    }

    /// <summary>The pull-up menu: upgrades (main ship, sub-ship types), building, the market.</summary>
    static void DownMenu(UI_Manager ui, GameObject hud, MainGameRefs r)
    {
        var bottom = U(hud, "Bottom");
        Set(ui, "bottomUIObj", bottom.transform);
        var menu = Part<UI_MainUpgradeMenu>(bottom, "DownMenu");
        Set(ui, "downMenuObj", menu.gameObject);
        Set(menu, "downMenuRectTrans", menu.transform);
        Set(Part<UI_DownMenuDrag>(menu.gameObject, "Drag"), "downMenuTrans", menu.transform);
        var upgrade = Part<UI_ShipUpgradePopup>(menu.gameObject, "Upgrade", false);
        var mainShip = Part<UI_MainShipPanel>(upgrade.gameObject, "MainShip");
        var subShips = Part<UI_ShipUpgradeSlotManager>(upgrade.gameObject, "SubShips", false);
        Set(upgrade, "canvasGroups", new[] { mainShip.gameObject.AddComponent<CanvasGroup>(), subShips.gameObject.AddComponent<CanvasGroup>() });
        if (r.directionalLight != null) Set(mainShip, "oriDirectionalLightObj", r.directionalLight.gameObject);
        // The build list is awake from the start so saved builds finish; the menu's Start hides it.
        var build = Part<UI_SpawnShipListManager>(menu.gameObject, "Build");
        var market = Part<UI_Market>(menu.gameObject, "Market", false);
        foreach (var m in new[] { EMonenyType.fish, EMonenyType.wood, EMonenyType.iron }) Money(market.gameObject, Pretty(m.ToString()), m);
        var panels = new Component[] { upgrade, build, market };
        Set(menu, "disableObjects", panels.Select(p => p.gameObject).ToArray());
        Set(menu, "panelCanvas", panels.Select(p => p.gameObject.AddComponent<CanvasGroup>()).ToArray());
    }

    /// <summary>Popups and full-screen panels, over the HUD.</summary>
    static void Popups(UI_Manager ui, UI_MainGame main, GameObject canvas)
    {
        var pops = U(canvas, "Popups");
        var crewShip = Part<UI_PopupCrewShip>(pops, "CrewShip", false);
        Set(main, "popupCrewShip", crewShip.gameObject);
        var tabShips = Part<UI_ShipSlotManager>(crewShip.gameObject, "Ships", false);
        var crew = Part<UI_CrewSlotManager>(crewShip.gameObject, "Crew");
        var crewList = Part<UI_CrewPopup>(crewShip.gameObject, "CrewList", false);
        Set(crewShip, "rectCanvas", new Component[] { tabShips, crew, crewList }.Select(t => t.gameObject.AddComponent<CanvasGroup>()).ToArray());
        var stat = U(crew.gameObject, "StatCrews");
        var skill = U(crew.gameObject, "SkillCrews");
        Set(crew, "statCrewsPanelObj", stat);
        Set(crew, "skillCrewsPanelObj", skill);
        Set(crew, "layoutHorizontal", stat.AddComponent<UI_LayoutHorizontal>());
        foreach (var grid in new[] { "sGridTrans", "aGridTrans", "bGridTrans", "cGridTrans" }) Set(crew, grid, U(stat, Pretty(grid)).transform);
        var content = U(skill, "Content");
        Set(crew, "skillCrewContentTrans", content.transform);
        Set(crew, "skillCrewLayoutHorizontal", content.AddComponent<UI_LayoutHorizontal>());
        Set(crew, "activeTrans", U(content, "Active").transform);
        Set(crew, "passiveTrans", U(content, "Passive").transform);

        Popup<UI_IslandRewardPopup>(pops, "IslandReward");
        Popup<UI_ShipSelectSailorPopup>(pops, "SelectSailor");
        Popup<UI_ExploreCheckPopupManager>(pops, "ExploreCheck");
        Popup<UI_ShipInfoPopup>(pops, "ShipInfo");
        Popup<UI_CrewInfoPopup>(pops, "CrewInfo");
        Label(Popup<UI_DeadAskPopup>(pops, "DeadAsk").gameObject, "Title", "ui_revive");
        Label(Popup<UI_EnterIslandPopup>(pops, "EnterIsland").gameObject, "Title", "ui_enter_island");
        Popup<UI_ItemBoxPopup>(pops, "ItemBox");
        Part<CardGotchaAnim>(pops, "CardOpen", false);
        var flags = Popup<UI_FlagPopup>(pops, "Flags");
        Label(flags.gameObject, "Title", "ui_flags");
        // The ask popup: the chosen flag, the island progress, the buy button (or the ad cool time in its
        // place) and cancel; an island flag hides both buttons. The cool time shows first: LateUpdate
        // swaps in the buy button once the chosen flag has none left.
        var ask = U(flags.gameObject, "AskPopup");
        MakePopup(ask);
        Set(flags, "askPopup", ask);
        Set(flags, "askFlagSlot", AddUI(U(ask, "AskFlagSlot"), typeof(UI_FlagSlot)));
        Set(flags, "needIslandText", U(ask, "NeedIsland").AddComponent<Text>());
        var buyArea = U(ask, "BuyArea");
        var buyFlag = Btn(buyArea, "Buy", "ui_buy");
        buyFlag.gameObject.SetActive(false);
        Set(flags, "buyObj", buyFlag.gameObject);
        Set(flags, "buyButton", buyFlag);
        var adsTime = U(buyArea, "AdsTime");
        Set(flags, "adsTimeObj", adsTime);
        Set(flags, "timeText", U(adsTime, "Time").AddComponent<Text>());
        Set(flags, "btnObjs", new[] { buyArea, Btn(ask, "Cancel", "ui_cancel").gameObject });
        var settings = Popup<UI_SettingPopup>(pops, "Settings");
        Label(settings.gameObject, "Title", "ui_settings");
        // The button shown is the one that flips the setting.
        foreach (var (field, word) in new[] { ("btnBgmOff", "ui_music_off"), ("btnBgmOn", "ui_music_on"), ("btnSfxOff", "ui_sound_off"), ("btnSfxOn", "ui_sound_on") })
            Set(settings, field, Btn(settings.gameObject, Pretty(field), word).gameObject);
        // The language list (one slot per font) lives in the panel that Toggle fades in and out.
        var language = Part<UI_LanguageChange>(settings.gameObject, "Language");
        var languageList = U(language.gameObject, "List");
        Set(language, "scrollCanvas", languageList.AddComponent<CanvasGroup>());
        Set(language, "verticalUI", AddUI(U(languageList, "Slots"), typeof(UI_LayoutHorizontal)));

        var store = Popup<UI_Store>(pops, "Store");
        Label(store.gameObject, "Title", "ui_store");
        var buy = U(store.gameObject, "BuyPopup");
        MakePopup(buy);
        Set(store, "popupObj", buy);
        Set(store, "diaPriceText", U(buy, "Price").AddComponent<Text>());
        Set(store, "popupObjects", new[] { "goldboxPack", "blackboxPack", "goldbox5Pack", "blackbox5Pack", "cardsPackObj",
            "cardaPackObj", "cardbPackObj", "cardcPackObj", "resurrectionX5Obj", "resurrectionX10Obj" }
            .Select(n => { var o = U(buy, Pretty(n)); Set(store, n, o); return o; }).ToArray());
        var legend = U(store.gameObject, "LegendBg");
        Set(store, "selectedCharBGImage", legend.AddComponent<Image>());
        legend.AddComponent<BlinkColorImage>();
    }

    /// <summary>The component of that type the setup placed so far (inactive roots included), or null.</summary>
    static T InScene<T>() where T : Component
    {
        return EngineLoop.SceneRoots.Select(root => root.GetComponentInChildren<T>(true)).FirstOrDefault(c => c != null);
    }

    static bool Has<T>() where T : Component { return InScene<T>() != null; }
}
