/*
 * Exercises flags, expeditions, the world map, settings, language and cloud backup through the
 * MainGame UI. Most tests start from StartAtSavedIsland and then drive buttons with Do, injected
 * touches or direct method calls. Private state is read through F, and popups are found by type
 * name with Ui. Many tests call Restart to show that a choice was saved and applied again on the
 * next start. Gold and Diamonds read the live save data on each access.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>Flags (J38), exploring (J39), the world map (J40), settings (J41), language (J42), cloud backup (J44).</summary>
public class MapAndSettingsTests : GameTest
{
    // ---- helpers ----
    static T Ui<T>(string which = "") where T : Component { return (T)HostApp.Find(typeof(T).Name + which); }
    /// <summary>
    /// Reads a private field by name, so tests can check materials, objects and flags that the
    /// screen dump does not show.
    /// </summary>
    static object F(object o, string field) { return SceneKit.Get(o, field); }
    /// <summary>
    /// Diamonds is narrowed to int and Gold read as long, so they compare directly with the
    /// literals in the asserts.
    /// </summary>
    static int Diamonds => (int)PlayerInfo.Instance.myData.diamond;
    static long Gold => (long)PlayerInfo.Instance.myData.gold;


    /// <summary>A save whose intro was seen, with extra changes made before the game starts.</summary>
    void StartWith(Action change)
    {
        // The argument passed to the callback is ignored; only the change itself runs before the
        // game starts.
        StartAtSavedIsland(_ => change());
    }

    /// <summary>The flag cloth (material slot 1) of the flagship and of every escort.</summary>
    static List<string> FleetFlags()
    {
        // Lists the flagship's flag first, then each escort's in subShipList order. Slot 1 of each
        // private meshRenderer's materials is the cloth, so every entry reads "Flag_1" once flag 1
        // is flown.
        var c = GameManager.Instance.playerShipController;
        return new[] { c.GetComponentInChildren<Flag>() }.Concat(c.subShipList.Select(s => s.GetComponentInChildren<Flag>()))
            .Select(f => ((MeshRenderer)F(f, "meshRenderer")).sharedMaterials[1].name).ToList();
    }

    // Slots of the flag popup in its display order: #1 flag 34 (8 ad views), #2 flag 9 (150 diamonds),
    // #3 flag 27 (7 islands), #27 flag 1 (50 diamonds, +1 % cool time).

    // ---- J38 flags ----
    [Fact]
    public void J38_BuyingADiamondFlagSpendsItsPriceAndFliesItOnEveryShipWithItsAbilityAfterARestart()
    {
        StartAtSavedIsland();
        Do("open UI_FlagPopup");
        // Slot #27 is flag 1 at 50 diamonds. The save's 50 diamonds buy it exactly, leaving 0.
        Do("tap UI_FlagSlot#27.SelectThis");
        string ask = Do("screen");
        Assert.Contains("AskPopup/AskFlagSlot/Price: 50", ask);
        Assert.Contains("AskPopup/BuyArea/Buy/Label: Buy", ask);
        Do("tap UI_FlagPopup.Buy");
        Do("wait 0.5");
        string screen = Do("screen");
        Assert.Contains("Top/Diamond: 0", screen);
        Assert.DoesNotContain("AskPopup", screen);
        Assert.Contains("Flags/AbilityTexts1: 1.0%", screen);
        // Every ship flies the new flag right after buying, without a restart.
        Assert.All(FleetFlags(), f => Assert.Equal("Flag_1", f));

        // After the restart the flag is still selected and its 1 % cool-time ability is applied
        // again.
        Restart();
        Assert.Equal(1, (int)PlayerInfo.Instance.myData.selectedFlagId);
        Assert.Equal(0, Diamonds);
        Assert.All(FleetFlags(), f => Assert.Equal("Flag_1", f));
        Assert.Equal(1f, FlagManager.Instance.AbilityCoolTime);
    }

    [Fact]
    public void J38_TooFewDiamondsBuyNothingAndCancelPutsTheEquippedFlagBackOnThePreview()
    {
        StartAtSavedIsland();
        Do("open UI_FlagPopup");
        Do("tap UI_FlagSlot#2.SelectThis");
        // The popup's preview flag is read directly, so what the player sees can be checked after
        // each tap.
        var preview = (Flag)F(Ui<UI_FlagPopup>(), "shipFlag");
        string Cloth() => ((MeshRenderer)F(preview, "meshRenderer")).sharedMaterials[1].name;
        Assert.Equal("Flag_9", Cloth());
        // Buying at 150 with 50 diamonds leaves the diamonds and ownership unchanged and keeps the
        // ask popup open at its price.
        Do("tap UI_FlagPopup.Buy");
        Assert.Equal(50, Diamonds);
        Assert.False(PlayerInfo.Instance.IsHaveFlag(9));
        Assert.Contains("AskPopup/AskFlagSlot/Price: 150", Do("screen"));
        Do("tap UI_FlagPopup.Cancel");
        Do("wait 0.5");
        Assert.DoesNotContain("AskPopup", Do("screen"));
        // Cancel puts the equipped Flag_0 back on the preview, and the selection stays 0.
        Assert.Equal("Flag_0", Cloth());
        Assert.Equal(0, (int)PlayerInfo.Instance.myData.selectedFlagId);
    }

    [Fact]
    public void J38_AnAdFlagCountsOneViewPerCoolTimeKeepsBothOverARestartAndUnlocksAtItsPrice()
    {
        StartAtSavedIsland();
        Do("open UI_FlagPopup");
        Do("tap UI_FlagSlot#1.SelectThis");
        // The first Buy on the ad flag plays one rewarded video and counts one of eight views. It
        // then starts a ten-minute cool time during which the buy button is gone; the regex
        // accepts 10:00 or 10:01.
        Do("tap UI_FlagPopup.Buy");
        Assert.Equal(1, MoPub.RewardedVideosShown);
        string screen = Do("screen");
        Assert.Contains("AskFlagSlot/Price: 1/8", screen);
        Assert.Matches("AdsTime/Time: (10:00|10:01)", screen);
        Assert.DoesNotContain("BuyArea/Buy/", screen);

        Restart();
        Assert.Equal(1, PlayerInfo.Instance.GetFlagAdsCount(34));
        Do("open UI_FlagPopup");
        Do("tap UI_FlagSlot#1.SelectThis");
        // After the restart the clock has run a little, so it reads 09:5x or 10:0x.
        Assert.Matches("AdsTime/Time: (09:5|10:0)", Do("screen"));

        // The cool time runs out with 7 views seen: the buy button is back and the 8th view unlocks it.
        CoolTimeManager.AddCooltimeSecondFromNow("ADSFLAGCOOLTIME34", -1);
        // The count is set to 7 directly, so the next counted view is the eighth and unlocks the
        // flag.
        PlayerInfo.Instance.SetFlagAdsCount(34, 7);
        // A 0.1-second wait lets the popup refresh and show the buy button again.
        Do("wait 0.1");
        Assert.Contains("BuyArea/Buy/Label: Buy", Do("screen"));
        Do("tap UI_FlagPopup.Buy");
        Assert.True(PlayerInfo.Instance.IsHaveFlag(34));
        // The unlocked flag is equipped at once, and its acceleration ability reads 5.
        Assert.Equal(34, (int)PlayerInfo.Instance.myData.selectedFlagId);
        Assert.Equal(5f, FlagManager.Instance.AbilityAcceleration);
    }

    [Theory]
    [InlineData(false, false, 1, 0)]  // the video closed early: nothing counts
    [InlineData(true, true, 0, 1)]    // remove-ads bought: the view counts with no video
    public void J38_AnAdViewCountsOnlyWhenWatchedToTheEndOrSkippedByRemoveAds(bool removeAds, bool watchedToEnd, int videos, int views)
    {
        StartWith(() => PlayerInfo.Instance.myData.isRemoveADS = removeAds);
        // This switch decides whether the simulated rewarded video plays to its end.
        MoPub.RewardedVideoWatchedToEnd = watchedToEnd;
        Do("open UI_FlagPopup");
        Do("tap UI_FlagSlot#1.SelectThis");
        Do("tap UI_FlagPopup.Buy");
        // A remove-ads save shows no video but still counts the view; an early close shows the
        // video and counts nothing.
        Assert.Equal(videos, MoPub.RewardedVideosShown);
        Assert.Equal(views, PlayerInfo.Instance.GetFlagAdsCount(34));
    }

    [Fact]
    public void J38_IslandFlagsCannotBeBoughtAndUnlockForFreeWhenAnIslandIsCleared()
    {
        StartAtSavedIsland();
        Do("open UI_FlagPopup");
        // Slot #3 is an island flag. Its ask popup shows the cleared-island count as 1 of 7 and
        // has neither a buy area nor a cancel button.
        Do("tap UI_FlagSlot#3.SelectThis");
        string ask = Do("screen");
        Assert.Contains("AskPopup/NeedIsland: Island (1/7)", ask);
        Assert.DoesNotContain("AskPopup/BuyArea", ask);
        Assert.DoesNotContain("AskPopup/Cancel", ask);
        Do("tap UI_FlagPopup.Cancel");
        Do("close UI_FlagPopup");

        // Sink Gull Rock's guard fleet: island 1 is cleared, the island count is 2.
        var island = GameManager.Instance.worldManager.GetIslandData(1);
        // spawnEnemyList is copied with ToList before the guards are hit, so the loop is
        // unaffected if sinking removes them. 1,000,000 damage sinks each guard in one hit.
        foreach (var guard in ((List<ShipBase>)F(island, "spawnEnemyList")).ToList()) guard.myHealth.Hit(1000000);
        Do("wait 4");
        // Four seconds later island 1 counts as cleared, making two islands. That unlocks flags 3
        // and 7 but not 11, and the new flags raise the rotation ability to 2.5 without being
        // equipped.
        Assert.True(PlayerInfo.Instance.GetIsClearIsland(1));
        Assert.True(PlayerInfo.Instance.IsHaveFlag(3));   // 1 island
        Assert.True(PlayerInfo.Instance.IsHaveFlag(7));   // 2 islands
        Assert.False(PlayerInfo.Instance.IsHaveFlag(11)); // 3 islands
        Assert.Equal(2.5f, FlagManager.Instance.AbilityRotation);
        Assert.Equal(0, (int)PlayerInfo.Instance.myData.selectedFlagId);
    }

    // ---- J39 exploring ----
    static MySailorInventory Sailor(ESailor type) { return MyInventoryDataManager.Instance.mySailorDataDic[type]; }

    /// <summary>
    /// Expected expedition length for each grade from 1 to 5. The tests compare against it in whole
    /// seconds.
    /// </summary>
    static readonly Dictionary<int, TimeSpan> ExploreTime = new Dictionary<int, TimeSpan>
    {
        [1] = TimeSpan.FromMinutes(30), [2] = TimeSpan.FromHours(2), [3] = TimeSpan.FromHours(6),
        [4] = TimeSpan.FromHours(12), [5] = TimeSpan.FromDays(1),
    };

    [Fact]
    public void J39_AnExpeditionRunsOnItsTimerOverARestartAndEndsThroughTheCheckPopupWithTheSailorBackOnCall()
    {
        StartAtSavedIsland();
        Do("open UI_PopupCrewShip");
        Do("tap UI_PopupCrewShip.OpenRect 1");
        Do("tap UI_CrewSlotManager.OpenPanel 0");
        // Selects crew_c_01's slot by calling SelectThis directly, as tapping it would.
        Ui<UI_CrewSlotManager>().GetComponentsInChildren<UI_CrewSlot>().First(c => c.myData.sailorType == ESailor.crew_c_01).SelectThis();
        Do("tap UI_CrewDetailPopup.OpenExplorePopup");
        Assert.Contains("Ui_exploreSailorPopup/SailorName: crew_c_01", Do("screen"));
        Do("tap UI_ExploreSailorPopup.GoExplore");
        Do("wait 1");
        var tom = Sailor(ESailor.crew_c_01);
        Assert.Equal(ESailorStatus.Explore, tom.status);
        var length = TimeSpan.FromTicks(tom.exploreEndTick - tom.exploreStartTick);
        // The planned length comes from the start and end ticks. Precision 0 compares rounded
        // seconds, so grade 2 must give 7,200.
        Assert.Equal(ExploreTime[tom.exploreGrade].TotalSeconds, length.TotalSeconds, 0);
        Assert.DoesNotContain("ExploreSailorPopup", Do("screen"));

        Restart();
        tom = Sailor(ESailor.crew_c_01);
        Assert.Equal(ESailorStatus.Explore, tom.status);
        var timer = UI_ExploreManager.Instance.coolTimeData[ESailor.crew_c_01];
        // After the restart the time left is within one minute of the full length, so the timer
        // resumed from the saved end instead of starting over.
        Assert.InRange(timer.LeftTotalSeconds, length.TotalSeconds - 60, length.TotalSeconds);
        Assert.DoesNotContain("ExploreCheck", Do("screen"));

        // Back later, once the time is up: the check popup greets the sailor.
        CoolTimeManager.AddCooltimeSecondFromNow("SailorExplore_crew_c_01", -1);
        // Restarting after the cool time has been pushed into the past makes the check popup
        // appear on load.
        Restart();
        Assert.Contains("ExploreCheck/CrewName: crew_c_01", Do("screen"));
        long gold = Gold; int diamonds = Diamonds;
        // The four popup steps are tapped in order. The 5.5-second wait lets the spin finish
        // before the Get button appears.
        foreach (var step in new[] { "CheckIt", "BoxOpen", "Roulette", "Spin" }) Do("tap UI_ExploreCheckPopupManager." + step);
        Do("wait 5.5");
        Assert.True(((GameObject)F(Ui<UI_ExploreCheckPopupManager>(), "getBtnObj")).activeSelf);
        Do("tap UI_ExploreCheckPopupManager.Get");
        Do("wait 1");
        Assert.DoesNotContain("ExploreCheck", Do("screen"));
        Assert.Equal(ESailorStatus.OnCall, Sailor(ESailor.crew_c_01).status);
        // Gold and diamonds are unchanged after Get.
        Assert.Equal(gold, Gold);
        Assert.Equal(diamonds, Diamonds);

        Restart();
        Assert.Equal(ESailorStatus.OnCall, Sailor(ESailor.crew_c_01).status);
        // The expedition's timer entry is gone after the restart, so the check popup does not
        // return.
        Assert.False(UI_ExploreManager.Instance.coolTimeData.ContainsKey(ESailor.crew_c_01));
        Assert.DoesNotContain("ExploreCheck", Do("screen"));
    }

    [Fact]
    public void J39_ExpeditionGradesFollowTheirOddsAndEachGradeItsLength()
    {
        StartAtSavedIsland();
        Do("open UI_PopupCrewShip");
        var popup = Ui<UI_ExploreSailorPopup>();
        // The explore popup is activated directly, so SetSailor and GoExplore can be called
        // without going through the menus.
        popup.gameObject.SetActive(true);
        var counts = new int[6];
        const int n = 400;
        for (int i = 0; i < n; i++)
        {
            // i % 8 cycles through sailor values 0 to 7, giving each 50 of the 400 runs.
            var sailor = Sailor((ESailor)(i % 8));
            popup.SetSailor(sailor);
            popup.GoExplore();
            // counts is indexed by grade; index 0 stays unused, and grades 1 to 5 fit in the six
            // slots.
            counts[sailor.exploreGrade]++;
            Assert.Equal(ExploreTime[sailor.exploreGrade].TotalSeconds, TimeSpan.FromTicks(sailor.exploreEndTick - sailor.exploreStartTick).TotalSeconds, 0);
        }
        // Each band is the stated odds give or take about ten points of 400 runs. For example, 54
        // % allows 176 to 256 and 30 % allows 84 to 156.
        Assert.InRange(counts[1], n * 0.44, n * 0.64);  // 54 %
        Assert.InRange(counts[2], n * 0.21, n * 0.39);  // 30 %
        Assert.InRange(counts[3] + counts[4] + counts[5], n * 0.09, n * 0.24);  // 16 %
    }

    // ---- J40 world map ----
    /// <summary>Island markers in map order: #0 Port Haven, #1 Gull Rock, #2 Coral Bay, #3 Skull Cove.</summary>
    [Fact]
    public void J40_ADestinationPutsTheArrowOnTheIslandsDockIsSavedAndCanBeCancelled()
    {
        StartAtSavedIsland();
        Do("tap UI_Manager.WorldMapSetActive true");
        string map = Do("screen");
        // All four island names must show on the map markers.
        foreach (var name in new[] { "Port Haven", "Gull Rock", "Coral Bay", "Skull Cove" })
            Assert.Contains("MapObject(Clone)/IslandName: " + name, map);
        Do("tap UI_WorldMapIsland#2.OpenPopup");
        string popup = Do("screen");
        Assert.Contains("WorldMapPopup/IslandName: Coral Bay", popup);
        var sheet = EnemySpawnManager.Instance.islandSheet.dataArray[2];
        // The level range comes from row 2 of the island sheet, the same index as island 2.
        Assert.Contains($"WorldMapPopup/IslandLevel: Lv.{sheet.Enemylevelmin}-{sheet.Enemylevelmax}", popup);
        Assert.Contains("WorldMapPopup/SetDestination/Label: Set as destination", popup);
        // Coral Bay is not cleared, so teleport is refused.
        Assert.Contains("WorldMapPopup/TeleportCant/Label: Only cleared islands", popup);
        Do("tap UI_WorldMapPopup.SetDestination");
        Do("wait 0.5");
        Assert.Equal(2, (int)PlayerInfo.Instance.myData.destinationIslandId);
        // The ship controller's private arrow shows while a destination is set.
        var arrow = (Transform)F(GameManager.Instance.playerShipController, "destinationArrowTrans");
        Assert.True(arrow.gameObject.activeInHierarchy);
        var dock = GameManager.Instance.worldManager.GetIslandData(2).myDock.transform.position;
        var icon = (GameObject)F(GameManager.Instance.worldManager, "destinationIconObj");
        // The map icon's anchored position must equal the dock's world x and z within 0.01, so map
        // coordinates are world x/z.
        Assert.True((new Vector2(dock.x, dock.z) - ((RectTransform)icon.transform).anchoredPosition).magnitude < 0.01f);
        Do("tap UI_Manager.WorldMapSetActive false");

        Restart();
        Assert.Equal(2, (int)PlayerInfo.Instance.myData.destinationIslandId);
        arrow = (Transform)F(GameManager.Instance.playerShipController, "destinationArrowTrans");
        Assert.True(arrow.gameObject.activeInHierarchy);
        Do("tap UI_Manager.WorldMapSetActive true");
        Do("tap UI_WorldMapIsland#2.OpenPopup");
        Assert.Contains("WorldMapPopup/CancelDestination/Label: Cancel destination", Do("screen"));
        Do("tap UI_WorldMapPopup.CancelDestination");
        Do("wait 0.5");
        Assert.Equal(-1, (int)PlayerInfo.Instance.myData.destinationIslandId);
        Assert.False(arrow.gameObject.activeInHierarchy);
        // Unity's == on the field is true for a destroyed icon as well as for null.
        Assert.True((GameObject)F(GameManager.Instance.worldManager, "destinationIconObj") == null);
        // A second restart shows that the cancel itself was saved.
        Restart();
        Assert.Equal(-1, (int)PlayerInfo.Instance.myData.destinationIslandId);
    }

    [Fact]
    public void J40_TeleportSpendsItsDistancePriceAndDocksAtOnceAtAClearedIsland()
    {
        // Island 1 is pre-cleared, so teleport is offered there.
        StartWith(() => PlayerInfo.Instance.SetClearIsland(1));
        var ship = GameManager.Instance.playerShip.transform.position;
        var dock = GameManager.Instance.worldManager.GetIslandData(1).myDock.transform.position;
        // (int)(2 * d / 300) is the whole number of 150-unit steps, so the price is 3 plus one
        // diamond per full 150. A distance of 450 costs 6; one of 149 costs 3.
        int price = 3 + (int)(2 * ((ship - dock).magnitude / 300f));
        Do("tap UI_Manager.WorldMapSetActive true");
        Do("tap UI_WorldMapIsland#1.OpenPopup");
        string popup = Do("screen");
        Assert.Contains("WorldMapPopup/TeleportBtn/Label: Sail there now", popup);
        Assert.Contains("WorldMapPopup/TeleportPriceText0: " + price, popup);
        Do("tap UI_WorldMapPopup.TelePort");
        // The price is taken as soon as the button is tapped, before the fade.
        Assert.Equal(50 - price, Diamonds);
        Do("wait 5");  // the black screen lifts after a random 1 to 2 s
        Assert.False(Ui<UI_WorldMap>().gameObject.activeSelf);
        Assert.True(GameManager.Instance.IsInIsland);
        Assert.Equal(1, GameManager.Instance.anchoredDock.myIsland.status.islandId);
        string docked = Do("screen");
        // The screen dump is passed as the failure message.
        Assert.True(docked.Contains("Island/IslandName: Gull Rock"), docked);
        Restart();
        // After the restart the fleet is still docked at island 1, and the diamonds spent stay
        // spent.
        Assert.Equal(1, (int)PlayerInfo.Instance.myData.selectedIslandId);
        Assert.Equal(50 - price, Diamonds);
    }

    [Fact]
    public void J40_TooFewDiamondsTeleportNowhereAndSpendNothing()
    {
        // 2 diamonds is below the formula's minimum of 3, so the teleport must fail at any
        // distance.
        StartWith(() => { PlayerInfo.Instance.SetClearIsland(1); PlayerInfo.Instance.myData.diamond = 2; });
        Do("tap UI_Manager.WorldMapSetActive true");
        Do("tap UI_WorldMapIsland#1.OpenPopup");
        Do("tap UI_WorldMapPopup.TelePort");
        Do("wait 2");
        Assert.Equal(2, Diamonds);
        // The fleet stays docked at island 0, and the island popup stays open.
        Assert.Equal(0, GameManager.Instance.anchoredDock.myIsland.status.islandId);
        Assert.Contains("WorldMapPopup/IslandName: Gull Rock", Do("screen"));
    }

    [Theory]
    [InlineData(2)]  // not cleared
    [InlineData(0)]  // cleared, but the fleet is docked there
    public void J40_TeleportIsOfferedOnlyForAClearedIslandOtherThanTheDockedOne(int island)
    {
        StartAtSavedIsland();
        Do("tap UI_Manager.WorldMapSetActive true");
        Do("tap UI_WorldMapIsland#" + island + ".OpenPopup");
        string popup = Do("screen");
        Assert.DoesNotContain("TeleportBtn", popup);
        Assert.Contains("WorldMapPopup/TeleportCant/Label", popup);
    }

    /// <summary>
    /// Builds a simulated touch with a finger id, screen position and phase for
    /// EngineLoop.SetTouches.
    /// </summary>
    static Touch T(int id, Vector2 at, TouchPhase phase) { return new Touch { fingerId = id, position = at, phase = phase }; }

    [Fact]
    public void J40_TheMapPansWithOneFingerAndZoomsWithTwoWithinItsLimits()
    {
        StartAtSavedIsland();
        Do("tap UI_Manager.WorldMapSetActive true");
        Do("wait 0.1");
        var map = Ui<UI_WorldMap>();
        var pivot = (RectTransform)F(map, "pivotTrans");
        Vector2 start = pivot.anchoredPosition;
        // The pointer down and up calls bracket the one-finger gesture, as a real press and
        // release would.
        map.OnPointerDown(new PointerEventData { pointerId = 0 });
        var a = new Vector2(300, 600);
        EngineLoop.SetTouches(T(0, a, TouchPhase.Began)); EngineLoop.Frame();
        // The finger moves by (+100, -50), so the pivot must move by a positive x and a negative
        // y.
        EngineLoop.SetTouches(T(0, a + new Vector2(100, -50), TouchPhase.Moved)); EngineLoop.Frame();
        EngineLoop.SetTouches(T(0, a + new Vector2(100, -50), TouchPhase.Ended)); EngineLoop.Frame();
        map.OnPointerUp(new PointerEventData { pointerId = 0 });
        // SetTouches with no arguments clears every touch between the gestures.
        EngineLoop.SetTouches();
        Vector2 moved = pivot.anchoredPosition - start;
        Assert.True(moved.x > 0 && moved.y < 0, "pan " + moved);

        // Spreading two fingers far apart zooms in, up to 5 times.
        EngineLoop.SetTouches(T(0, new Vector2(500, 900), TouchPhase.Began), T(1, new Vector2(600, 900), TouchPhase.Began)); EngineLoop.Frame();
        // The fingers start 100 apart and spread to 5,000, fifty times wider, so the scale must
        // stop at the 5x limit after half a second.
        EngineLoop.SetTouches(T(0, new Vector2(0, 900), TouchPhase.Moved), T(1, new Vector2(5000, 900), TouchPhase.Moved)); EngineLoop.Frame();
        EngineLoop.Run(0.5f);
        Assert.Equal(5f, pivot.localScale.x, 3);
        EngineLoop.SetTouches(T(0, new Vector2(0, 900), TouchPhase.Ended), T(1, new Vector2(5000, 900), TouchPhase.Ended)); EngineLoop.Frame();
        EngineLoop.SetTouches();
        // After release the pivot is back at the centre, (0.5, 0.5).
        Assert.Equal(new Vector2(0.5f, 0.5f), pivot.pivot);
    }

    [Fact]
    public void J40_ThePlayerMarkerTakesTheWorldXAndZAndTurnsLikeTheOtherMapObjects()
    {
        StartAtSavedIsland();
        Do("tap UI_Manager.WorldMapSetActive true");
        var map = Ui<UI_WorldMap>();
        // GeneratePlayer creates the marker before SetPlayerPos moves it.
        map.GeneratePlayer(Vector3.zero, null);
        map.SetPlayerPos(new Vector3(120, 7, -340), Quaternion.Euler(0, 30, 0), 0);
        var marker = (RectTransform)F(map, "playerRectTransform");
        // World (120, 7, -340) maps to (120, -340): x is kept, z becomes y, and the height is
        // dropped.
        Assert.Equal(new Vector2(120, -340), marker.anchoredPosition);
        // A yaw of 30 becomes a z rotation of 330, that is -30, so the marker turns the other way
        // on the flat map.
        Assert.Equal(330f, marker.rotation.eulerAngles.z, 2);
    }

    [Fact]
    public void J40_APatrolOnCoolTimeShowsItsClockOnTheMapAndRespawnsOnlyWhileTheMapIsOpen()
    {
        // A 125-second cool time set before the game starts keeps the patrol from spawning.
        StartWith(() => CoolTimeManager.AddCooltimeSecondFromNow("Patrol_1_1_0", 125));
        // Counts controllers whose private myPatrolStatus is set.
        int Patrols() => UnityEngine.Object.FindObjectsOfType<ShipEnemyController>().Count(e => F(e, "myPatrolStatus") != null);
        Assert.Equal(0, Patrols());
        Do("tap UI_Manager.WorldMapSetActive true");
        // The clock on the map reads 2:04 or 2:05.
        Assert.Matches("PatrolCoolTime\\(Clone\\)/.*: 2:0[45]", Do("screen"));
        Do("tap UI_Manager.WorldMapSetActive false");
        // Ending the cool time while the map is closed spawns nothing, even after a second.
        CoolTimeManager.AddCooltimeSecondFromNow("Patrol_1_1_0", -1);
        Do("wait 1");
        Assert.Equal(0, Patrols());
        Do("tap UI_Manager.WorldMapSetActive true");
        Do("wait 0.1");
        // Opening the map spawns exactly one patrol within 0.1 seconds and removes its clock.
        Assert.Equal(1, Patrols());
        Assert.DoesNotContain("PatrolCoolTime", Do("screen"));
    }

    [Fact]
    public void J40_TheMiniMapPopupPausesTheGameAndClosingItTurnsToTheFormation()
    {
        StartAtSavedIsland();
        // Opening the popup pauses the game and turns on both the popup and the map camera.
        Do("tap UI_MiniMapController.MapPopupOpen");
        var mini = Ui<UI_MiniMapController>();
        Assert.True(((GameObject)F(mini, "mapPopupObj")).activeSelf);
        Assert.True(((GameObject)F(mini, "mapCamera")).activeSelf);
        Assert.Equal(0f, Time.timeScale);
        // Closing the popup resumes the game, turns the map camera off and shows the formation UI.
        Do("tap UI_MiniMapController.MapPopupClose");
        Do("wait 0.2");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(((GameObject)F(mini, "mapCamera")).activeSelf);
        Assert.True(UI_Manager.Instance.ui_formation.gameObject.activeSelf);
    }

    // ---- J41 settings ----
    [Fact]
    public void J41_MusicAndSoundSwitchesPauseWhileOpenAndAreAppliedAgainOnTheNextStart()
    {
        StartAtSavedIsland();
        // The music sources are read from BGMManager's private field; source 1 is the one playing
        // at start.
        var bgm = (AudioSource[])F(BGMManager.Instance, "sources");
        Assert.True(bgm[1].isPlaying);
        Do("open UI_SettingPopup");
        Assert.Equal(0f, Time.timeScale);
        string settings = Do("screen");
        Assert.Contains("Settings/BtnBgmOff/Label: Turn music off", settings);
        Assert.Contains("Settings/BtnSfxOff/Label: Turn sound off", settings);
        Do("tap UI_SettingPopup.BgmOff");
        Do("tap UI_SettingPopup.SfxOff");
        settings = Do("screen");
        Assert.Contains("Settings/BtnBgmOn/Label: Turn music on", settings);
        Assert.Contains("Settings/BtnSfxOn/Label: Turn sound on", settings);
        // Turning music off stops both sources, and sound off sets AudioManager's private sfxOff.
        Assert.False(bgm[0].isPlaying || bgm[1].isPlaying);
        Assert.True((bool)F(AudioManager.Instance, "sfxOff"));
        // Both link buttons are recorded by the engine loop, and TakeLast(2) checks that they were
        // opened in that order.
        Do("tap UI_SettingPopup.OpenRateUs");
        Do("tap UI_SettingPopup.OpenUrl https://help.example/faq");
        Assert.Equal(new[] { "market://details?id=com.beldavo.goodpirate", "https://help.example/faq" }, EngineLoop.OpenedUrls.TakeLast(2));
        Do("close UI_SettingPopup");
        Assert.Equal(1f, Time.timeScale);

        // After the restart both off settings are applied again before any tap.
        Restart();
        bgm = (AudioSource[])F(BGMManager.Instance, "sources");
        Assert.False(bgm[0].isPlaying || bgm[1].isPlaying);
        Assert.True((bool)F(AudioManager.Instance, "sfxOff"));
        Do("open UI_SettingPopup");
        Do("tap UI_SettingPopup.BgmOn");
        Do("tap UI_SettingPopup.SfxOn");
        // Switching music on plays bgm_Adventure_Theme on source 1, and both on-flags are saved.
        Assert.True(bgm[1].isPlaying);
        Assert.Equal("bgm_Adventure_Theme", bgm[1].clip.name);
        Assert.False((bool)F(AudioManager.Instance, "sfxOff"));
        Assert.True(PlayerInfo.Instance.myData.isMusicOn && PlayerInfo.Instance.myData.isSoundOn);
    }

    [Fact]
    public void J41_ClosingSettingsBringsBackTheEarlierPauseNotFullSpeed()
    {
        // The minimap popup pauses the game first. Closing settings must leave that 0 rather than
        // forcing full speed.
        StartAtSavedIsland();
        Do("tap UI_MiniMapController.MapPopupOpen");
        Do("open UI_SettingPopup");
        Do("close UI_SettingPopup");
        Assert.Equal(0f, Time.timeScale);
    }

    [Fact]
    public void J41_TheDownMenuOpensAndClosesAlongTheEdgeItIsDockedToInEitherOrientation()
    {
        StartAtSavedIsland();
        // The open position depends on orientation: (0, 986) in portrait and (-1242, 0) in
        // landscape; closed is zero in both.
        var rect = (RectTransform)F(Ui<UI_MainUpgradeMenu>(), "downMenuRectTrans");
        Do("tap UI_Manager.SetPortrait");
        Do("tap UI_MainUpgradeMenu.Open");
        Do("wait 0.5");
        Assert.Equal(new Vector2(0, 986), rect.anchoredPosition);
        // Turning the device while the menu is open moves it to the new edge at once, with no
        // wait.
        Do("tap UI_Manager.SetLandscape");      // turned while open, then closed
        Assert.Equal(new Vector2(-1242, 0), rect.anchoredPosition);
        Do("tap UI_MainUpgradeMenu.Close");
        Do("wait 0.5");
        Assert.Equal(Vector2.zero, rect.anchoredPosition);
        Do("tap UI_MainUpgradeMenu.Open");      // opened in landscape: in from the right
        Do("wait 0.5");
        Assert.Equal(new Vector2(-1242, 0), rect.anchoredPosition);
        Do("tap UI_Manager.SetPortrait");       // turned back while open
        Assert.Equal(new Vector2(0, 986), rect.anchoredPosition);
    }

    [Fact]
    public void J41_OrientationGuidesMenusAndNotificationsFollowTheirButtons()
    {
        StartAtSavedIsland();
        Do("tap UI_Manager.SetLandscape");
        Assert.Equal(ScreenOrientation.LandscapeLeft, Screen.orientation);
        // Landscape sets the camera's orthographic size to 30 and portrait to 45.
        Assert.Equal(30f, Camera.main.orthographicSize);
        Assert.False(OrientationCheck.Instance.IsPortrait);
        Do("tap UI_Manager.SetPortrait");
        Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);
        Assert.Equal(45f, Camera.main.orthographicSize);
        // In portrait the main menu rect sits at (93, -150).
        Assert.Equal(new Vector2(93, -150), ((RectTransform)F(UI_Manager.Instance.ui_mainGame, "mainMenuRect")).anchoredPosition);

        // HP bars start hidden; the toggle shows them, and again hides them.
        var bars = (Transform)F(HpBarManager.Instance, "pivot");
        // The HP bars live under HpBarManager's private pivot.
        Assert.False(bars.gameObject.activeSelf);
        Do("tap UI_MainGame.ShowUIToggle");
        Assert.True(bars.gameObject.activeSelf && UI_Manager.Instance.ui_mainGame.IsShowGuideUIToggle);
        Do("tap UI_MainGame.ShowUIToggle");
        // After the second toggle the bars are checked as hidden only after a one-second wait.
        Do("wait 1");
        Assert.False(bars.gameObject.activeSelf);

        var menu = UI_Manager.Instance.ui_mainMenu;
        var buttons = (UnityEngine.UI.Button[])F(menu, "buttons");
        // The menu buttons are enabled only after the 0.6-second open, and are disabled at once on
        // close.
        Do("tap UI_MainMenu.MenuOpen");
        Do("wait 0.6");
        Assert.All(buttons, b => Assert.True(b.enabled));
        Do("tap UI_MainMenu.MenuClose");
        Assert.All(buttons, b => Assert.False(b.enabled));
        // The crew notification is entry 3 of notificationObjs. Checking it hides the dot and
        // saves the flag as false, which the restart confirms.
        menu.AddNotification(MainMenuNotification.Crew);
        Assert.True(((GameObject[])F(menu, "notificationObjs"))[3].activeSelf);
        Do("tap UI_MainMenu.CheckNotification 3");
        Assert.False(((GameObject[])F(menu, "notificationObjs"))[3].activeSelf);
        Restart();
        Assert.False(PlayerInfo.Instance.myData.isHaveCrewNotification);

        // The down menu's private isOpened and its close button follow each open and close.
        var down = Ui<UI_MainUpgradeMenu>();
        Do("tap UI_MainUpgradeMenu.Open");
        Do("wait 0.5");
        Assert.True((bool)F(down, "isOpened"));
        Assert.True(((Component)F(down, "closeButton")).gameObject.activeSelf);
        Do("tap UI_MainUpgradeMenu.Close");
        Do("wait 0.5");
        Assert.False((bool)F(down, "isOpened"));
    }

    [Fact]
    public void J41_ADamageNumberHiddenByTheGuideToggleShowsAgainWhenItIsOn()
    {
        StartAtSavedIsland();
        // The damage number is made from UI_Manager's private prefab. Within 0.1 seconds it hides
        // itself while the guide toggle is off.
        var damage = UnityEngine.Object.Instantiate((GameObject)F(UI_Manager.Instance, "damageNormalSrc"));
        Do("wait 0.1");
        Assert.False(damage.activeSelf);   // the guide toggle starts off
        Do("tap UI_MainGame.ShowUIToggle");
        Do("wait 1");
        // With the toggle on, it shows again within a second at full alpha.
        Assert.True(damage.activeSelf);
        Assert.Equal(1f, damage.GetComponent<CanvasGroup>().alpha);
    }

    // ---- J42 language ----
    [Fact]
    public void J42_ChoosingKoreanReloadsTheGameInKoreanAndTheChoiceSurvivesARestart()
    {
        StartAtSavedIsland();
        Assert.Contains("SetSail/Label: Set Sail", Do("screen"));
        Do("open UI_SettingPopup");
        // The language list stays hidden until its toggle is tapped.
        Assert.DoesNotContain("Language/List", Do("screen"));
        Do("tap UI_LanguageChange.Toggle");
        Do("wait 0.5");
        string list = Do("screen");
        Assert.Contains("Language/List/Slots/LanguageSlot(Clone)/Value: English", list);
        Assert.Contains("Language/List/Slots/LanguageSlot(Clone)/Value: 한국어", list);
        // Slot #1 is the second entry, the Korean one.
        Do("tap UI_LanguageSlot#1.SelectThisLanguage");
        Do("wait 3");
        // Choosing it sets the mode to MANUAL and reloads the game, which the three-second wait
        // covers.
        Assert.Equal(LanguageMode.MANUAL, LanguageManager.Instance.mode);
        string screen = Do("screen");
        Assert.Contains("SetSail/Label: 출항", screen);
        Do("tap UI_MainGame.ShipsPanel");
        Do("wait 1");
        // Picks the single tip line and requires no Latin letter after its prefix, so the tip text
        // is translated as well.
        Assert.Matches("Tips/Tip: Tip: [^A-Za-z]+$", Do("screen").Split('\n').Single(l => l.Contains("Tips/Tip")).Trim());

        Restart();
        Assert.Equal(SystemLanguage.Korean, LanguageManager.Instance.language);
        Assert.Contains("SetSail/Label: 출항", Do("screen"));
        // After the restart the set-sail label uses the Korean font.
        Assert.Equal("Font_Korean", UI_Manager.Instance.GetComponentsInChildren<Translator>().First(t => t.wordId == "ui_set_sail").GetComponent<UnityEngine.UI.Text>().font.name);
    }

    [Fact]
    public void J42_ChoosingTheLanguageAlreadyInUseReloadsNothing()
    {
        StartAtSavedIsland();
        var game = GameManager.Instance;
        Do("open UI_SettingPopup");
        Do("tap UI_LanguageChange.Toggle");
        Do("wait 0.5");
        // Slot #0 is the language already in use. Two seconds later the same GameManager must
        // still exist, and isChangeLanguage stays false.
        Do("tap UI_LanguageSlot#0.SelectThisLanguage");
        Do("wait 2");
        Assert.Same(game, GameManager.Instance);
        Assert.False(PlayerInfo.Instance.myData.isChangeLanguage);
    }

    // ---- J44 cloud ----
    [Fact]
    public void J44_ABackupAChangeAndARestoreBringBackWhatWasBackedUp()
    {
        StartAtSavedIsland();
        Do("open UI_SettingPopup");
        // Upload writes CloudSave in the data folder's cloud directory and shows the success
        // message.
        Do("tap UI_SettingPopup.CloudUpload");
        Assert.Contains("CloudSuccessPop/Message: Cloud sync complete.", Do("screen"));
        Assert.True(File.Exists(Path.Combine(DataFolder, "cloud", "CloudSave")));
        Do("close UI_SettingPopup");

        // Changes after the backup: a main-ship upgrade, a flag, a sailor card.
        Do("tap UI_MainUpgradeMenu.Open");
        // MainUpgrade raises the main ship from 10 to 11 and the flag buy spends the 50 diamonds.
        // The sailor card is added and saved directly through the inventory manager.
        Do("tap UI_MainShipPanel.MainUpgrade");
        Do("open UI_FlagPopup");
        Do("tap UI_FlagSlot#27.SelectThis");
        Do("tap UI_FlagPopup.Buy");
        MyInventoryDataManager.Instance.AddSailor(ESailor.crew_c_02, 1);
        MyInventoryDataManager.Instance.SaveData();
        Assert.Equal(11, (int)PlayerInfo.Instance.myData.mainShipLevel);
        Do("close UI_FlagPopup");

        var game = GameManager.Instance;
        Do("open UI_SettingPopup");
        // Download replaces the save and reloads MainGame; the new GameManager instance shows the
        // reload happened.
        Do("tap UI_SettingPopup.CloudDownload");
        Do("wait 3");
        Assert.NotSame(game, GameManager.Instance);   // MainGame starts again from the restored save
        Assert.Contains("Top/Level: Lv.10", Do("screen"));
        // After a restart every change since the backup is undone: level 10, gold 5,000, diamonds
        // 50, no flag 1 and no crew_c_02 card.
        Restart();
        Assert.Equal(10, (int)PlayerInfo.Instance.myData.mainShipLevel);
        Assert.Equal(5000, Gold);
        Assert.Equal(50, Diamonds);
        Assert.False(PlayerInfo.Instance.IsHaveFlag(1));
        Assert.Equal(0, (int)PlayerInfo.Instance.myData.selectedFlagId);
        Assert.Equal(0, Sailor(ESailor.crew_c_02).haveCount);
        Assert.Contains("Top/Level: Lv.10", Do("screen"));
    }

    [Fact]
    public void J44_ARestoreWithNoBackupFailsAndChangesNothing()
    {
        StartAtSavedIsland();
        Do("tap UI_MainUpgradeMenu.Open");
        Do("tap UI_MainShipPanel.MainUpgrade");
        Do("open UI_SettingPopup");
        // With no backup written, download shows the failure message and not the success one, and
        // the upgrade to 11 stays.
        Do("tap UI_SettingPopup.CloudDownload");
        string screen = Do("screen");
        Assert.Contains("CloudFailPop/Message: Cloud sync failed.", screen);
        Assert.DoesNotContain("CloudSuccessPop", screen);
        Assert.Equal(11, (int)PlayerInfo.Instance.myData.mainShipLevel);
    }

    [Fact]
    public void J44_TheICloudPathBacksUpAndRestoresThroughTheKeyValueStoreAndReloads()
    {
        StartAtSavedIsland();
        var icloud = UnityEngine.Object.FindObjectOfType<ICloudManager>();
        // ICloudManager lives on the same object as PlayerInfo.
        Assert.Same(PlayerInfo.Instance.gameObject, icloud.gameObject);
        // ICloudSave writes the key-value store to icloud.json. The asserts only look for the
        // INVENTORY key and a Flag_1 entry in its text.
        icloud.ICloudSave();
        Do("wait 1");
        string store = File.ReadAllText(Path.Combine(DataFolder, "icloud.json"));
        Assert.Contains("INVENTORY", store);
        Assert.Contains("Flag_1", store);

        Do("tap UI_MainUpgradeMenu.Open");
        Do("tap UI_MainShipPanel.MainUpgrade");
        MyInventoryDataManager.Instance.AddSailor(ESailor.crew_c_02, 1);
        MyInventoryDataManager.Instance.SaveData();
        var game = GameManager.Instance;
        // ICloudLoad restores from that store and reloads the game, undoing the upgrade and the
        // card added after the save.
        icloud.ICloudLoad();
        Do("wait 3");
        Assert.NotSame(game, GameManager.Instance);
        Assert.Equal(10, (int)PlayerInfo.Instance.myData.mainShipLevel);
        Assert.Equal(0, Sailor(ESailor.crew_c_02).haveCount);
        Assert.Contains("Top/Level: Lv.10", Do("screen"));
    }
}
