/*
 * Exercises the ship features end to end through the running game: main-ship upgrades, per-type
 * sub-ship upgrades and unlocks, selling, timed builds, and formations. Each test boots a saved
 * island, drives the UI with Do commands or direct calls, and then checks both the screen text and
 * the live singletons. Many tests then call Restart to prove the change was saved. StartWith edits
 * the loaded save before the game starts, so a test can begin from a chosen gold amount, level or
 * set of owned types. The static shortcuts read singletons at the moment of use, so after each
 * restart they return the new instances.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>J26–J30: upgrading the main ship and the sub-ship types, selling, building, the formation.</summary>
public class ShipTests : GameTest
{
    /// <summary>
    /// Each shortcut is a property rather than a cached field, because Restart replaces the
    /// singletons and a stored reference would point at the old game.
    /// </summary>
    static PlayerInfo Player => PlayerInfo.Instance;
    static MyData Data => PlayerInfo.Instance.myData;
    static MyInventoryDataManager Inventory => MyInventoryDataManager.Instance;
    static ShipController Fleet => GameManager.Instance.playerShipController;
    static Health PlayerHealth => GameManager.Instance.playerShip.myHealth;

    /// <summary>A saved game changed by setup, then started again from that save.</summary>
    void StartWith(Action setup)
    {
        // Setup runs against the loaded save, and both stores are written before Restart. Without
        // the two SaveData calls the restarted game would load the unchanged save and ignore
        // setup.
        StartAtSavedIsland();
        setup();
        Player.SaveData();
        Inventory.SaveData();
        Restart();
    }

    /// <summary>
    /// Passing true includes inactive components, so slots on closed panels or hidden tabs are
    /// still found. The search covers every scene root, not just the active canvas.
    /// </summary>
    static T[] All<T>() where T : Component => EngineLoop.SceneRoots.SelectMany(r => r.GetComponentsInChildren<T>(true)).ToArray();

    /// <summary>The slot of a type in a list built in the order Normal, Rapid, Cannon, Gas, Guide, Multi.</summary>
    static T Slot<T>(EShipType type) where T : Component
    {
        var order = new[] { EShipType.Normal, EShipType.Rapid, EShipType.Cannon, EShipType.Gas, EShipType.Guide, EShipType.Multi };
        // Only instantiated copies, whose names end in "(Clone)", are kept, which leaves out
        // prefab templates. The lookup depends on the slots being created in the listed type
        // order; Gas, for example, maps to index 3. ElementAt throws if fewer slots exist than the
        // type's index needs.
        return All<T>().Where(s => s.gameObject.name.EndsWith("(Clone)")).ElementAt(Array.IndexOf(order, type));
    }

    /// <summary>
    /// The ship's visible model is the first child under "Model"; its name starts with the
    /// data-list tier, so model-swap tests compare name prefixes.
    /// </summary>
    static string ModelName(ShipBase ship) => ship.transform.Find("Model").GetChild(0).name;

    /// <summary>A ship finished and placed the way a build ends (inventory, then the fleet).</summary>
    static void AddShip(EShipType type) => Fleet.AddSubShip(Inventory.AddNewShip(type, true));

    /// <summary>Wall-clock time passing for a build in progress (the timers read DateTime.Now).</summary>
    static void Elapse(EShipType type, int seconds)
    {
        // Both ticks move back by the same amount, so the remaining time shrinks while the total
        // build length stays the same. Shifting a 10-second build by 10 seconds leaves no time,
        // and the next frame completes it.
        var data = UI_GeneratorManager.Instance.coolTimeData[type];
        data.startTicks -= TimeSpan.FromSeconds(seconds).Ticks;
        data.endTicks -= TimeSpan.FromSeconds(seconds).Ticks;
    }

    // ---- J26 the main ship ----

    [Fact]
    public void J26_MainUpgradeSpendsTheLevelsPriceKeepsTheHpRatioAndIsSaved()
    {
        StartAtSavedIsland();
        // The ship starts at half HP so the test can check that the upgrade keeps the ratio
        // instead of refilling it.
        PlayerHealth.SetHealthPoint(PlayerHealth.HP_MAX / 2, PlayerHealth.HP_MAX);
        Do("tap UI_MainUpgradeMenu.Open");
        Assert.Contains("MainShip/Price: 399", Do("screen"));
        Do("tap UI_MainShipPanel.MainUpgrade");
        Do("wait 1");
        string screen = Do("screen");
        // The save starts at 5000 gold and level 10: 5000 − 399 = 4601, and the next level's
        // price, 423, replaces the old one. HP 260 / 520 shows that half health stayed half after
        // max HP rose.
        Assert.Contains("Top/Gold: 4,601", screen);
        Assert.Contains("MainShip/Level: Lv.11", screen);
        Assert.Contains("MainShip/Price: 423", screen);
        Assert.Contains("MainShip/CurrentHp: 260 / 520", screen);

        Restart();
        Assert.Equal(11, (int)Data.mainShipLevel);
        Assert.Equal(4601, (long)Data.gold);
        // After the restart the same level, gold and HP pair must come back from the save.
        Assert.Equal(260, PlayerHealth.HP);
        Assert.Equal(520, PlayerHealth.HP_MAX);
    }

    [Fact]
    public void J26_TooLittleGoldSpendsNothingAndKeepsTheLevel()
    {
        // 398 is one gold short of the level-10 price of 399.
        StartWith(() => Data.gold = 398);
        Do("tap UI_MainUpgradeMenu.Open");
        Do("tap UI_MainShipPanel.MainUpgrade");
        // Both upgrade entry points are tried, the panel button and the island button, and neither
        // may change level or gold.
        Do("tap UI_ShipUpgrade.Upgrade");
        Assert.Equal(10, (int)Data.mainShipLevel);
        Assert.Equal(398, (long)Data.gold);
    }

    [Fact]
    public void J26_AtTheMaximumLevelNeitherButtonRaisesTheLevel()
    {
        StartWith(() => { Data.mainShipLevel = ConstValue.ShipLevelMax; Data.gold = 100000000; });
        Do("tap UI_MainUpgradeMenu.Open");
        // The panel shows "MAX" rather than a number once the level equals
        // ConstValue.ShipLevelMax.
        Assert.Contains("MainShip/Level: Lv.MAX", Do("screen"));
        Do("tap UI_MainShipPanel.MainUpgrade");
        Do("tap UI_ShipUpgrade.Upgrade");
        Assert.Equal(ConstValue.ShipLevelMax, (int)Data.mainShipLevel);
        Assert.Equal(100000000, (long)Data.gold);
    }

    [Fact]
    public void J26_TheHundredthLevelSwapsTheModelAfterTheEvolution()
    {
        // Level 99 → 100 crosses a model tier, L1 to L2.
        StartWith(() => { Data.mainShipLevel = 99; Data.gold = 100000000; });
        Assert.StartsWith("shipMainDataList_L1", ModelName(GameManager.Instance.playerShip));
        Do("tap UI_MainUpgradeMenu.Open");
        Do("tap UI_MainShipPanel.MainUpgrade");
        // The ship in the world swaps at once, but the panel's preview anchor still shows L1 until
        // the evolution animation ends.
        Assert.StartsWith("shipMainDataList_L2", ModelName(GameManager.Instance.playerShip));
        var panel = All<UI_MainShipPanel>().Single();
        var anchor = (Transform)SceneKit.Get(panel, "shipModelPositionTrans");
        Assert.StartsWith("shipMainDataList_L1", anchor.GetChild(0).name);
        // Six seconds covers the animation. Afterwards the preview is L2 and the touch blocker is
        // off again, so the panel accepts input.
        Do("wait 6");
        Assert.StartsWith("shipMainDataList_L2", anchor.GetChild(0).name);
        Assert.False(((GameObject)SceneKit.Get(panel, "touchblockObj")).activeSelf);
    }

    [Fact]
    public void J26_TheIslandUpgradeButtonPaysTheMainShipPriceKeepsTheHpRatioAndSwapsTheModel()
    {
        StartWith(() => { Data.mainShipLevel = 199; Data.gold = 100000; });
        // The price table is indexed by level − 1, so entry 198 prices the step from 199 to 200.
        // The island label shows it in the Numbering.Convert format.
        long price = ShipDataManager.Instance.mainUpgradePriceData.dataArray[198].Gold;
        Assert.Contains("Island/Upgrade/UpgradePrice: " + Numbering.Convert(price), Do("screen"));
        PlayerHealth.SetHealthPoint(PlayerHealth.HP_MAX / 4, PlayerHealth.HP_MAX);
        Do("tap UI_ShipUpgrade.Upgrade");
        Assert.Equal(200, (int)Data.mainShipLevel);
        Assert.Equal(100000 - price, (long)Data.gold);
        Assert.Equal(Player.PlayerShipHpMax, PlayerHealth.HP_MAX);
        // The ±1 range allows for rounding when a quarter of the new max HP is taken again.
        Assert.InRange(PlayerHealth.HP, Player.PlayerShipHpMax / 4 - 1, Player.PlayerShipHpMax / 4 + 1);
        // Level 200 crosses into the L3 model tier.
        Assert.StartsWith("shipMainDataList_L3", ModelName(GameManager.Instance.playerShip));
        Restart();
        Assert.Equal(200, (int)Data.mainShipLevel);
    }

    // ---- J27 the sub-ship types ----

    [Fact]
    public void J27_UpgradingATypeRaisesEveryLiveShipOfThatTypeAndIsSaved()
    {
        StartAtSavedIsland();
        // The save already holds one Normal escort, so this makes two live Normal ships.
        AddShip(EShipType.Normal);
        var first = Fleet.subShipList[0].myShip;
        // Only the first ship is damaged, so the two ships afterwards show whether each one kept
        // its own HP ratio.
        first.myHealth.SetHealthPoint(first.myHealth.HP_MAX / 2, first.myHealth.HP_MAX);
        Do("tap UI_MainUpgradeMenu.Open");
        Do("tap UI_ShipUpgradePopup.OpenPanel 1");
        // The level-1 Normal price is 40: 5000 − 40 = 4960 after the upgrade.
        Assert.Contains("SubShips/ShipUpgradeSlot(Clone)/PriceText0: 40", Do("screen"));
        Do("tap UI_ShipUpgradeSlot.Upgrade");
        Do("wait 1");
        string screen = Do("screen");
        Assert.Contains("Top/Gold: 4,960", screen);
        Assert.Contains("SubShips/ShipUpgradeSlot(Clone)/Level: Lv. 2", screen);
        Assert.Contains("SubShips/ShipUpgradeSlot(Clone)/Hp: 166", screen);
        Assert.All(Fleet.subShipList, s => Assert.Equal(2, s.myShip.myLevel));
        // The new max HP is 166. The full ship reads 166 and the half-HP ship reads 83, sorted so
        // the order of the list does not matter.
        Assert.Equal(new[] { 83, 166 }, Fleet.subShipList.Select(s => s.myShip.myHealth.HP).OrderBy(h => h));
        // Rapid is still at 1, so an upgrade only touches its own type.
        Assert.Equal(1, Player.GetShipLevel(EShipType.Rapid));

        Restart();
        Assert.Equal(2, Player.GetShipLevel(EShipType.Normal));
        Assert.Equal(4960, (long)Data.gold);
        Assert.All(Fleet.subShipList, s => Assert.Equal(2, s.myShip.myLevel));
    }

    [Theory]
    [InlineData(EShipType.Normal, 48)]
    [InlineData(EShipType.Rapid, 60)]
    [InlineData(EShipType.Cannon, 60)]
    [InlineData(EShipType.Gas, 60)]
    [InlineData(EShipType.Guide, 72)]
    [InlineData(EShipType.Multi, 72)]
    public void J27_TheTypesDiscountTruncatesTheSheetPrice(EShipType type, long price)
    {
        // The type is bought and set to level 3 before the start, so every case reads its level-3
        // price. The expected value is the truncated price shown in the slot's first price text.
        StartWith(() => { Player.BuySubShip(type); Player.SetShipLevel(type, 3); });
        Do("tap UI_MainUpgradeMenu.Open");
        Do("tap UI_ShipUpgradePopup.OpenPanel 1");
        var slot = Slot<UI_ShipUpgradeSlot>(type);
        // The slot is found with Slot, so the expected type-to-index order must match how the
        // popup creates its slots.
        Assert.Equal(price.ToString(), ((Text[])SceneKit.Get(slot, "priceText"))[0].text);
        slot.Upgrade();
        // Gold drops by exactly the displayed price, so the price shown and the price charged
        // agree.
        Assert.Equal(5000 - price, (long)Data.gold);
        Assert.Equal(4, Player.GetShipLevel(type));
    }

    [Fact]
    public void J27_TooLittleGoldOrTheTopLevelLeavesTheTypeAlone()
    {
        // 39 gold is one short of Normal's level-1 price of 40. Rapid is set to 1000, which the
        // code treats as the top level.
        StartWith(() => { Data.gold = 39; Player.SetShipLevel(EShipType.Rapid, 1000); });
        Do("tap UI_MainUpgradeMenu.Open");
        Do("tap UI_ShipUpgradePopup.OpenPanel 1");
        Slot<UI_ShipUpgradeSlot>(EShipType.Normal).Upgrade();
        // Gold is raised only after the Normal attempt, so the Rapid refusal is caused by its
        // level and not by a lack of gold.
        Data.gold = 100000;
        var rapid = Slot<UI_ShipUpgradeSlot>(EShipType.Rapid);
        rapid.Upgrade();
        Assert.Equal(1, Player.GetShipLevel(EShipType.Normal));
        Assert.Equal(1000, Player.GetShipLevel(EShipType.Rapid));
        Assert.Equal(100000, (long)Data.gold);
        // At the top level the slot's level label reads "Lv. MAX".
        Assert.Equal("Lv. MAX", ((Text)SceneKit.Get(rapid, "levelText")).text);
    }

    [Fact]
    public void J27_TheHundredthLevelSwapsTheModelOfEveryShipOfTheType()
    {
        // Normal is set to level 99 so that one upgrade reaches 100 and the next model tier.
        StartWith(() => { Player.SetShipLevel(EShipType.Normal, 99); Data.gold = 100000; });
        AddShip(EShipType.Normal);
        Do("tap UI_MainUpgradeMenu.Open");
        Do("tap UI_ShipUpgradePopup.OpenPanel 1");
        Slot<UI_ShipUpgradeSlot>(EShipType.Normal).Upgrade();
        // One frame is run so that every live ship of the type swaps its model before the check.
        EngineLoop.Frame();
        // Both the saved escort and the added one must show the L2 Normal model.
        Assert.All(Fleet.subShipList, s => Assert.StartsWith("subNormalList_L2", ModelName(s.myShip)));
    }

    [Fact]
    public void J27_TypesUnlockAsIslandsAreCleared()
    {
        StartAtSavedIsland();
        Do("tap UI_MainUpgradeMenu.Open");
        Do("tap UI_ShipUpgradePopup.OpenPanel 1");
        // Clearing islands 1 and 2 and then calling CheckSubShip unlocks Cannon and Gas but not
        // Guide. Gas is also marked as new.
        Player.SetClearIsland(1);
        Player.SetClearIsland(2);
        Player.CheckSubShip();
        Assert.True(Player.IsHaveSubShip(EShipType.Cannon));
        Assert.True(Player.IsHaveSubShip(EShipType.Gas));
        Assert.False(Player.IsHaveSubShip(EShipType.Guide));
        Assert.True(Player.GetIsNew(EShipType.Gas));
        Assert.False(((GameObject)SceneKit.Get(Slot<UI_GeneratorSlot>(EShipType.Gas), "lockObjectsObj")).activeSelf);
        // The locked Guide slot shows its progress text, "3 / 4".
        Assert.Equal("3 / 4", ((Text)SceneKit.Get(Slot<UI_GeneratorSlot>(EShipType.Guide), "lockMessage")).text);
        // Switching to tab 0 and back to tab 1 rebuilds the upgrade slots, so the newly unlocked
        // types are drawn again.
        Do("tap UI_ShipUpgradePopup.OpenPanel 0");
        Do("tap UI_ShipUpgradePopup.OpenPanel 1");
        Assert.Equal(1f, ((CanvasGroup)SceneKit.Get(Slot<UI_ShipUpgradeSlot>(EShipType.Cannon), "shipCanvasGroup")).alpha);
        // Unlocked types draw at full alpha, and a locked type is dimmed to 0.4.
        Assert.Equal(0.4f, ((CanvasGroup)SceneKit.Get(Slot<UI_ShipUpgradeSlot>(EShipType.Guide), "shipCanvasGroup")).alpha);
    }

    // ---- J28 selling ----

    [Fact]
    public void J28_ASoldShipLeavesTheFleetAndDoesNotComeBack()
    {
        StartAtSavedIsland();
        Do("tap UI_InvenShipSlot.OpenShipInfomationPopup");
        Do("tap UI_ShipInfoPopup.AskSell");
        Assert.Contains("Ui_shipSellAskPopup/Name: Normal", Do("screen"));
        var ship = Fleet.subShipList.Single().gameObject;
        // An empty reply from Do means the sell tap ran without error.
        Assert.Equal("", Do("tap UI_ShipSellAskPopup.Sell"));
        Do("wait 1");
        // Unity's overloaded == reports a destroyed GameObject as null, which proves the live ship
        // was destroyed and not just hidden.
        Assert.True(ship == null);
        Assert.Empty(Fleet.subShipList);
        string screen = Do("screen");
        Assert.DoesNotContain("InvenShipSlot", screen);
        Assert.DoesNotContain("ShipInfo", screen);
        // With the only escort sold, the inventory slot and the info popup close, and the fleet
        // count drops to 0/3.
        Assert.Contains("Top/Fleet: 0/3", screen);

        Restart();
        Assert.Empty(Inventory.myShipDataDic);
        Assert.Empty(Fleet.subShipList);
    }

    [Fact]
    public void J28_SellingOnTheFormationScreenKeepsTheOtherShips()
    {
        StartAtSavedIsland();
        AddShip(EShipType.Rapid);
        // This Cannon is in the inventory but has no live ship, so selling it must not touch the
        // fleet list.
        Inventory.AddNewShip(EShipType.Cannon, true);   // owned, not placed: no live ship
        Do("tap UI_Manager.FormationMode true");
        Do("wait 1");
        foreach (var type in new[] { EShipType.Normal, EShipType.Cannon })
        {
            // The popup is opened straight from the inventory data, because the formation screen
            // has no slot to tap for the unplaced Cannon.
            UI_Manager.Instance.ui_mainGame.OpenShipInfomationPopup(Inventory.myShipDataDic.Values.Single(s => s.shipType == type));
            Do("tap UI_ShipInfoPopup.AskSell");
            Assert.Equal("", Do("tap UI_ShipSellAskPopup.Sell"));
            Do("wait 1");
        }
        // After both sales only the Rapid escort is left, both in the fleet and on the formation
        // list.
        Assert.Equal(EShipType.Rapid, Fleet.subShipList.Single().myShip.InvenShipData.shipType);
        string screen = Do("screen");
        Assert.Contains("Formation/Ships/Content/InvenShipSlot(Clone)/Name: Rapid", screen);
        Assert.DoesNotContain("Name: Normal", screen);
        Assert.DoesNotContain("Name: Cannon", screen);
        Restart();
        Assert.Equal(EShipType.Rapid, Inventory.myShipDataDic.Values.Single().shipType);
    }

    // ---- J29 building ----

    [Fact]
    public void J29_ABuildRunsItsTimerThenJoinsTheFleet()
    {
        StartAtSavedIsland();
        Do("tap UI_MainUpgradeMenu.Open");
        Do("tap UI_GeneratorSlot.RequestGenerate");
        Do("wait 1");
        string screen = Do("screen");
        // A build in progress counts as a reserved place, so the fleet reads 2/3 while only one
        // ship is live.
        Assert.Contains("Top/Fleet: 2/3", screen);
        // The countdown must show under ten seconds, matching the 10-second build time used by
        // Elapse and by the gauge check.
        Assert.Matches("Build/GeneratorSlot\\(Clone\\)/GenerateLeftTime: 00:0\\d", screen);
        Assert.True(CoolTimeManager.HaveKey("Normal"));
        Assert.Equal(1, (int)Data.reserveShipCount);

        // Moving the timer back by its full length lets the next frame complete the build.
        Elapse(EShipType.Normal, 10);
        Do("wait 1");
        Assert.Equal(2, Fleet.subShipList.Count);
        Assert.Equal(2, Inventory.myShipDataDic.Count);
        Assert.Equal(0, (int)Data.reserveShipCount);
        Assert.False(CoolTimeManager.HaveKey("Normal"));
        // The reserved place becomes a real ship, so the count stays 2/3. Gold is unchanged
        // because building costs no gold.
        Assert.Contains("Top/Fleet: 2/3", Do("screen"));
        Assert.Equal(5000, (long)Data.gold);
    }

    [Fact]
    public void J29_ABuildInProgressSurvivesARestartAndFinishesOnTheNextStart()
    {
        StartAtSavedIsland();
        Do("tap UI_MainUpgradeMenu.Open");
        Do("tap UI_GeneratorSlot.RequestGenerate");
        Restart();
        // The reserve count and the active timer were saved during the build and restored by the
        // restart.
        Assert.Equal(1, (int)Data.reserveShipCount);
        var data = UI_GeneratorManager.Instance.coolTimeData[EShipType.Normal];
        Assert.True(data.isActive);
        Do("tap UI_MainUpgradeMenu.Open");
        var gauge = (Image)SceneKit.Get(Slot<UI_GeneratorSlot>(EShipType.Normal), "generateGauge");
        // The gauge is the time left over the whole build time, also after a restart.
        Assert.InRange(gauge.fillAmount, 0.5f, 0.999f);
        // The expected fill is the seconds left divided by the 10-second build time, compared to
        // one decimal place. For example, 7.3 seconds left gives about 0.73.
        Assert.Equal((data.endTicks - DateTime.Now.Ticks) / (float)TimeSpan.TicksPerSecond / 10f, gauge.fillAmount, 1);
        Assert.Single(Fleet.subShipList);

        // The game is closed while the build ends.
        CoolTimeManager.AddCooltimeSecondFromNow("Normal", -1);
        Restart();
        Assert.Equal(2, Inventory.myShipDataDic.Count);
        Assert.Equal(2, Fleet.subShipList.Count);
        Assert.Equal(0, (int)Data.reserveShipCount);
        Assert.False(CoolTimeManager.HaveKey("Normal"));
    }

    [Fact]
    public void J29_DiamondsFinishABuildAtOnePerTenSecondsLeftAndTooFewDoNothing()
    {
        // Multi is bought so its build slot is usable. Two diamonds are fewer than the three the
        // build will ask for.
        StartWith(() => { Player.BuySubShip(EShipType.Multi); Data.diamond = 2; });
        Do("tap UI_MainUpgradeMenu.Open");
        var multi = Slot<UI_GeneratorSlot>(EShipType.Multi);
        multi.RequestGenerate();
        Do("wait 1");
        // The slot asks 3 diamonds for the remaining Multi build time.
        Assert.Equal("3", ((Text)SceneKit.Get(multi, "diamondText")).text);
        // With only 2 diamonds, this call must leave the diamonds, the fleet and the timer
        // untouched.
        multi.UseDiamondComplete();
        Do("wait 1");
        Assert.Equal(2, (long)Data.diamond);
        Assert.Single(Fleet.subShipList);
        Assert.True(UI_GeneratorManager.Instance.coolTimeData[EShipType.Multi].isActive);

        Data.diamond = 50;
        multi.UseDiamondComplete();
        Do("wait 1");
        // With 50 diamonds the 3-diamond price is paid (50 − 3 = 47), and the Multi ship joins the
        // fleet at once.
        Assert.Equal(47, (long)Data.diamond);
        Assert.Equal(EShipType.Multi, Fleet.subShipList.Last().myShip.InvenShipData.shipType);
        Assert.Equal(0, (int)Data.reserveShipCount);
        Assert.False(CoolTimeManager.HaveKey("Multi"));
        // The finished Multi fills the fleet to 3/3, and no build is reserved any longer.
        Assert.Contains("Top/Fleet: 3/3", Do("screen"));
    }

    [Fact]
    public void J29_ABuildThatWouldOverfillTheFleetIsRefusedWithTheAlarm()
    {
        StartWith(() => { Player.BuySubShip(EShipType.Multi); Inventory.AddNewShip(EShipType.Normal, true); });
        // The saved Normal and the added Normal use 2 of the 3 places.
        Assert.Equal(2, Player.UseShipCount);
        Assert.Equal(3, Player.MaxSubShipCount);
        Do("tap UI_MainUpgradeMenu.Open");
        // At 2 of 3 places the Multi request is expected to be refused: no timer starts and
        // nothing is reserved.
        Slot<UI_GeneratorSlot>(EShipType.Multi).RequestGenerate();
        Do("wait 0.1");
        var build = All<UI_SpawnShipListManager>().Single();
        // The refusal shows as the build list's first graphic turning red.
        Assert.Equal(Color.red, ((Graphic[])SceneKit.Get(build, "graphic"))[0].color);
        Assert.False(CoolTimeManager.HaveKey("Multi"));
        Assert.Equal(0, (int)Data.reserveShipCount);

        // A Normal build is accepted in the same state and brings the count to 3, after which even
        // a Rapid request is refused.
        Slot<UI_GeneratorSlot>(EShipType.Normal).RequestGenerate();
        Assert.True(CoolTimeManager.HaveKey("Normal"));
        Assert.Equal(3, Player.UseShipCount);
        Slot<UI_GeneratorSlot>(EShipType.Rapid).RequestGenerate();
        Assert.False(CoolTimeManager.HaveKey("Rapid"));
    }

    [Fact]
    public void J29_TheTutorialBuildSlotShowsTheTierOfTheTopLevel()
    {
        // The tutorial slot must draw the tier that matches the Normal level saved before the
        // start, not a fixed level-1 icon.
        StartWith(() => Player.SetShipLevel(EShipType.Normal, ConstValue.ShipLevelMax));
        var slot = (UI_GeneratorSlot)SceneKit.Get(TutorialManager.Instance, "tutorialGeneratorSlot");
        // TutoDataSet is called directly to fill in the slot from current data.
        slot.TutoDataSet();
        // At ShipLevelMax the icon must be the L10 Normal sprite.
        Assert.Equal("subNormalList_L10", ((Image)SceneKit.Get(slot, "iconImage")).sprite.name);
    }

    // ---- J30 the formation ----

    [Fact]
    public void J30_MovedEscortsAndStatPointsAreSavedAndComeBackAfterARestart()
    {
        StartAtSavedIsland();
        Do("tap UI_Manager.FormationMode true");
        Do("wait 1");
        // Attack is raised three times and speed once, so 30 − 4 = 26 points are left.
        foreach (var n in new[] { 0, 0, 0, 2 }) Do("tap UI_Formation.Plus " + n);
        Assert.Contains("Formation/LeftAbilityPoint: 26", Do("screen"));
        // Clicking formation slot 3 selects it, and Change then moves the selected escort there.
        Do("click FormationPos 3");
        Assert.Equal(3, UI_Manager.Instance.ui_formation.selectedFormation.index);
        Do("tap UI_InvenShipSlot.Change");
        Do("tap UI_Formation.Save");
        // Five seconds lets the escort sail to its new slot before its position is checked.
        Do("wait 5");
        var escort = Fleet.subShipList.Single();
        // lineIndex holds one slot index per formation. Entry 0 belongs to the current formation
        // 0.
        Assert.Equal(3, escort.myShip.InvenShipData.lineIndex[0]);
        Assert.True(Vector3.Distance(escort.transform.position, Fleet.formationList[3].transform.position) < 2f);
        // The escort's follow offset must equal the slot's local position, so it keeps holding
        // that place.
        Assert.Equal(Fleet.formationList[3].transform.localPosition, escort.offset);

        Restart();
        var formation = Inventory.myData.myFormationList[0];
        // The point spread (3, 0, 1) and the slot choice both return from the save.
        Assert.Equal((3, 0, 1), (formation.attackPoint, formation.healthPoint, formation.speedPoint));
        escort = Fleet.subShipList.Single();
        Assert.Equal(3, escort.myShip.InvenShipData.lineIndex[0]);
        Assert.Equal(Fleet.formationList[3].transform.localPosition, escort.offset);
        Do("tap UI_Manager.FormationMode true");
        Do("wait 1");
        Assert.Contains("Formation/Attack: 3", Do("screen"));
    }

    [Fact]
    public void J30_TheFormationHelperLightsOnlyTheSlotNearestToIt()
    {
        StartAtSavedIsland();
        Do("tap UI_Manager.FormationMode true");
        Do("wait 1");
        // The helper's trigger is not in the host's scene: one that reaches several slots at once,
        // on a layer that meets the slots' layer only.
        var obj = new GameObject("Helper");
        obj.layer = 20;
        for (int layer = 0; layer < 32; layer++) Physics.IgnoreLayerCollision(20, layer, layer != LayerMask.NameToLayer("Formation"));
        var range = obj.AddComponent<SphereCollider>();
        range.isTrigger = true;
        range.radius = 30f;
        // A kinematic Rigidbody is needed for Unity to report trigger contacts with the slots'
        // colliders.
        obj.AddComponent<Rigidbody>().isKinematic = true;
        var helper = obj.AddComponent<FormationHelper>();
        // Lists the indices of slots whose highlight object is active.
        int[] Lit() => Fleet.formationList.Where(f => ((GameObject)SceneKit.Get(f, "obj")).activeSelf).Select(f => f.index).ToArray();
        obj.transform.position = Fleet.formationList[0].transform.position;
        Do("wait 0.1");
        // Although several slots are inside the trigger, only slot 0, the nearest one, is lit.
        Assert.Equal(new[] { 0 }, Lit());
        obj.transform.position = Fleet.formationList[1].transform.position;
        Do("wait 0.1");
        Assert.Same(Fleet.formationList[1], helper.nearFormation);
        // After moving to slot 1, the helper's nearest slot changes and only slot 1 stays lit.
        Assert.Equal(new[] { 1 }, Lit());
    }

    [Fact]
    public void J30_EachFormationKeepsItsPointsWithinThirty()
    {
        StartAtSavedIsland();
        Do("tap UI_Manager.FormationMode true");
        Do("wait 1");
        // The 31 taps cycle attack, health and speed. Attack gets 11 of them, and its last one is
        // refused at the total of 30, which leaves 10/10/10.
        for (int i = 0; i < 31; i++) Do("tap UI_Formation.Plus " + i % 3);
        Do("tap UI_Formation.Minus 0");
        // Minus on attack and Plus on health give (9, 11, 10). The total stays 30, so 0 points are
        // left.
        Do("tap UI_Formation.Plus 1");
        Assert.Contains("Formation/LeftAbilityPoint: 0", Do("screen"));
        Do("tap UI_Formation.ChangeFormationNum 1");
        // On formation 1, Minus on a speed of 0 changes nothing and Plus raises it to 1, which
        // leaves 29 points.
        Do("tap UI_Formation.Minus 2");
        Do("tap UI_Formation.Plus 2");
        Assert.Contains("Formation/LeftAbilityPoint: 29", Do("screen"));
        Do("tap UI_Formation.Save");
        Restart();
        var list = Inventory.myData.myFormationList;
        Assert.Equal((9, 11, 10), (list[0].attackPoint, list[0].healthPoint, list[0].speedPoint));
        Assert.Equal((0, 0, 1), (list[1].attackPoint, list[1].healthPoint, list[1].speedPoint));
        // Formation 2 was never touched, so it uses no points.
        Assert.Equal(0, list[2].UseTotalPoint);
    }

    [Fact]
    public void J30_CancelDropsThePointEditsAndLeavesTheDockedView()
    {
        StartAtSavedIsland();
        // The camera position is stored before formation mode, so the test can show that Cancel
        // brings the view back exactly.
        Vector3 view = Camera.main.transform.position;
        Do("tap UI_Manager.FormationMode true");
        Do("wait 1");
        Do("tap UI_Formation.Plus 1");
        Do("tap UI_Formation.Cancel");
        Do("wait 1");
        Assert.Equal(view, Camera.main.transform.position);
        // The health point added before Cancel is not kept. The list still holds 0, and the
        // reopened screen shows Health 0.
        Assert.Equal(0, Inventory.myData.myFormationList[0].UseTotalPoint);
        Do("tap UI_Manager.FormationMode true");
        Do("wait 1");
        Assert.Contains("Formation/Health: 0", Do("screen"));
    }

    [Fact]
    public void J30_AnUnequippedEscortStaysAshoreUntilEquippedAgain()
    {
        StartAtSavedIsland();
        Do("tap UI_Manager.FormationMode true");
        Do("wait 1");
        Do("tap UI_InvenShipSlot.Select");
        Do("tap UI_InvenShipSlot.UnEquip");
        // Unequipping removes the live escort at once, before any Save.
        Assert.Empty(Fleet.subShipList);
        var formation = UI_Manager.Instance.ui_formation;
        var unplaced = Inventory.myShipDataDic.Values.Single();
        // JustSelect and UnSelect on a ship with no slot must only draw and clear the outline,
        // leaving the ship unplaced.
        formation.JustSelect(unplaced, formation.transform);   // an unplaced ship: the outline only
        formation.UnSelect(unplaced);
        Do("tap UI_Formation.Save");
        Restart();
        var ship = Inventory.myShipDataDic.Values.Single();
        // An unplaced ship keeps −1 as its slot index through the save and the restart, and no
        // escort spawns.
        Assert.Equal(-1, ship.lineIndex[0]);
        Assert.Empty(Fleet.subShipList);

        Do("tap UI_Manager.FormationMode true");
        Do("wait 1");
        Do("click FormationPos 5");
        // Equipping onto slot 5 and saving places the ship again, and after the restart it spawns
        // at slot 5.
        Do("tap UI_InvenShipSlot.Equip");
        Do("tap UI_Formation.Save");
        Restart();
        Assert.Equal(5, Fleet.subShipList.Single().myShip.InvenShipData.lineIndex[0]);
    }

    [Fact]
    public void J30_WithoutTheGamesFlagshipFormationModeSwitchesNothing()
    {
        // The tutorial scene is booted directly, so there is no flagship for formation mode to
        // use.
        HostApp.Boot(DataFolder, Scenes.TutorialSceneName);
        Do("wait 3");
        Do("tap UI_Manager.FormationMode true");
        Do("wait 1");
        // The formation panel stays closed and the island view stays on screen.
        Assert.False(UI_Manager.Instance.ui_formation.gameObject.activeSelf);
        Assert.Contains("IslandName: Tutorial Island", Do("screen"));
    }

    [Fact]
    public void J30_PickingAnotherFormationRetargetsTheEscortsAndIsSaved()
    {
        // The escort is given slot 0 in formation 0, slot 4 in formation 1 and slot 2 in formation
        // 2. lineTempIndex is set to the same values as lineIndex.
        StartWith(() => { var ship = Inventory.myShipDataDic.Values.Single(); ship.lineIndex = new[] { 0, 4, 2 }; ship.lineTempIndex = new[] { 0, 4, 2 }; });
        var escort = Fleet.subShipList.Single();
        Assert.Equal(Fleet.formationList[0].transform.localPosition, escort.offset);
        Do("tap UI_FormationMenu.SetFormation 1");
        // Choosing formation 1 moves the escort's offset to that formation's slot, 4, without
        // opening the formation screen.
        Assert.Equal(Fleet.formationList[4].transform.localPosition, escort.offset);
        Restart();
        // The chosen formation number is saved, and after the restart the escort again follows
        // slot 4.
        Assert.Equal(1, (int)Data.selectedFormationNum);
        Assert.Equal(Fleet.formationList[4].transform.localPosition, Fleet.subShipList.Single().offset);
    }
}
