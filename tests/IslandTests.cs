/*
 * Plays island capture, docking, world-boss and patrol scenarios end to end on the running
 * MainGame scene. It drives the game through Do commands, direct object placement and engine-loop
 * polling. Most tests begin with StartDocked, which writes a save with the chosen level, world,
 * island and cleared islands, marks the first-voyage tutorials as seen and reboots, and then call
 * SetSail to leave the dock. Place, PlaceOffDock and SteerToward move the fleet, while SinkGuards
 * and FightAlongside keep repositioning it in short time slices so its own cannons do the
 * fighting. Assertions read the screen dump, the shared save data and live scene objects, and
 * several tests reboot to check what persisted.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Islands, bosses and patrols (J13-J16), played on MainGame as the host sets it up.</summary>
public class IslandTests : GameTest
{
    /// <summary>
    /// Tutorial keys that StartDocked marks as already seen, so no first-voyage tutorial interrupts
    /// a scenario.
    /// </summary>
    static readonly string[] FirstVoyage = { "start", "move_base", "goldbox", "firstbattle", "secondbattle", "battlewasperfect", "doubletap", "firstisland" };

    /// <summary>A save past the first voyage's tutorials at that main-ship level, started docked at the saved island.</summary>
    void StartDocked(int level, int world = 1, int island = 0, bool waves = false, params int[] cleared)
    {
        // The first Boot brings the game up so PlayerInfo and TutorialManager exist before the
        // save fields are edited.
        Boot();
        var data = PlayerInfo.Instance.myData;
        data.isShowIntro = true;
        // `waves` is stored as the watched-tutorial flag. The docking test passes true and then
        // expects enemy waves to spawn; every other caller leaves it false.
        data.isWatchedTutorial = waves;
        data.mainShipLevel = level;
        data.selectedWorldNum = world;
        data.selectedIslandId = island;
        // Each id in `cleared` is marked cleared before saving. For example, cleared: 4 lets a
        // world-2 start dock at island 4 already captured.
        foreach (int id in cleared) PlayerInfo.Instance.SetClearIsland(id);
        PlayerInfo.Instance.SaveData();
        foreach (var key in FirstVoyage) TutorialManager.Instance.SetHadTutorial(key);
        // The second Boot restarts from the save just written, so the game comes up docked at
        // selectedIslandId with the edited fields. The three-second wait lets the scene settle
        // before the test acts.
        Boot();
        Do("wait 3");
    }

    /// <summary>
    /// These are properties, so each access goes through the singletons again and follows the new
    /// instances a Boot creates.
    /// </summary>
    static GameManager Game => GameManager.Instance;
    static ShipController Fleet => GameManager.Instance.playerShipController;
    static MyData Data => PlayerInfo.Instance.myData;
    static Island IslandOf(int id) => GameManager.Instance.worldManager.GetIslandData(id);
    /// <summary>
    /// A component counts as shown only when its object is active in the whole hierarchy, so a
    /// popup under a hidden parent reads as closed.
    /// </summary>
    static bool Popup(Component c) => c.gameObject.activeInHierarchy;

    void SetSail()
    {
        // Taps the set-sail button and waits seven seconds for the fleet to clear the berth. Later
        // steps assume the fleet is at sea.
        Do("tap UI_MainGame.OutIsLand");
        Do("wait 7");
    }

    /// <summary>Moves the fleet there at once, as a teleport does.</summary>
    static void Place(Vector3 pos, float yaw)
    {
        Fleet.transform.position = pos;
        Fleet.transform.rotation = Quaternion.Euler(0, yaw, 0);
        // Clearing the rigidbody velocity keeps leftover motion from carrying the fleet off the
        // placed spot.
        Fleet.rigidbody.velocity = Vector3.zero;
    }

    /// <summary>Off the dock on the sea side, where its guards wait (they start 55 out).</summary>
    static void PlaceOffDock(Island island, float distance)
    {
        Transform dock = island.myDock.transform;
        // Backs off along the dock's negative forward axis by `distance` and yaws 90 degrees from
        // the dock's heading. For example, a dock facing +z with distance 75 puts the fleet 75
        // toward -z, turned to face +x.
        Place(dock.position - dock.forward * distance, dock.eulerAngles.y + 90);
    }

    /// <summary>Holds the steering pad toward that point (ShipController turns the pad's heading by 10 degrees).</summary>
    void SteerToward(Vector3 target)
    {
        Vector3 dir = target - Fleet.transform.position;
        // Atan2(z, x) gives the target's direction in the pad's plane in degrees, and 10 degrees
        // are taken off to offset the controller's turn noted above. For example, a target
        // straight along +x gives 0 - 10 = -10 degrees, so the drag sent is "0.985 -0.174".
        float angle = (Mathf.Atan2(dir.z, dir.x) * Mathf.Rad2Deg - 10f) * Mathf.Deg2Rad;
        // The invariant format keeps the decimal point a dot in any machine culture, so the drag
        // command parses the same way everywhere.
        Do(FormattableString.Invariant($"drag TouchPad {Mathf.Cos(angle):0.000} {Mathf.Sin(angle):0.000}"));
    }

    /// <summary>Names of that object and everything under it.</summary>
    static System.Collections.Generic.IEnumerable<string> Named(Transform t)
    {
        // Yields depth-first with each parent before its children. The root's own name is
        // included, so a count covers every clone anywhere under the map.
        yield return t.gameObject.name;
        for (int i = 0; i < t.childCount; i++)
            foreach (var name in Named(t.GetChild(i))) yield return name;
    }

    /// <summary>
    /// Steps the engine until cond holds or `seconds` pass; the callers assert on its result.
    /// </summary>
    static bool RunUntil(Func<bool> cond, float seconds) => EngineLoop.RunUntil(cond, seconds);

    // ---------- J13 capture an island ----------

    /// <summary>Fights the island's guards, sailing up to the nearest one when none is within cannon range.</summary>
    static bool SinkGuards(Island island, int left, float seconds)
    {
        // Works in two-second slices, so seconds = 120 allows at most 60 rounds. `left` is the
        // enemy count to get down to, for example 3 after the first of four guards sinks.
        for (float t = 0; t < seconds; t += 2)
        {
            if (island.GetCurrentEnemyCount <= left) return true;
            // Only live guards count, so a sinking hull never draws the fleet toward it.
            var guards = island.GetComponentsInChildren<ShipBase>().Where(s => !s.IsDie).ToList();
            // The fleet is moved only when every live guard is over 35 away. If any guard is
            // within that range the fleet fights where it is, and with no live guards listed it
            // just waits.
            if (guards.Count > 0 && guards.All(g => (g.transform.position - Fleet.transform.position).magnitude > 35))
            {
                var nearest = guards.OrderBy(g => (g.transform.position - Fleet.transform.position).magnitude).First();
                // Puts the fleet 25 out along the nearest guard's right side with the same
                // heading, inside the 35 range.
                Place(nearest.transform.position + nearest.transform.right * 25, nearest.transform.eulerAngles.y);
            }
            if (RunUntil(() => island.GetCurrentEnemyCount <= left, 2)) return true;
        }
        // False means the count never fell to `left` within the allowed time.
        return false;
    }

    [Fact]
    public void J13_SinkingGullRocksGuardsSavesItClearedPaysGoldAndDiamondsUnlocksShipsAndFlagsAndPausesUntilClose()
    {
        // Level 300 with the default arguments starts docked at island 0 of world 1 with no extra
        // island cleared.
        StartDocked(300);
        SetSail();
        var island = IslandOf(1);
        // 75 off the dock is inside the 100 range within which the island status shows.
        PlaceOffDock(island, 75);
        Do("wait 1");
        string screen = Do("screen");
        Assert.Contains("IslandStatus/IslandName: Gull Rock", screen);
        Assert.Contains("IslandStatus/LeftCount: 4 / 4", screen);
        Assert.Contains("IslandStatus/RewardPrice: 12,000", screen);
        // While guards remain, the dock's collider is off, so the dock cannot be entered. It comes
        // back on only after the reward popup is closed, later in this test.
        Assert.False(island.myDock.collider.enabled);

        // Sinks one guard first, so the status is seen counting down from 4 / 4 to 3 / 4 before
        // the rest go.
        Assert.True(SinkGuards(island, 3, 120));
        Assert.Contains("IslandStatus/LeftCount: 3 / 4", Do("screen"));
        Assert.True(SinkGuards(island, 0, 240));
        // The lost hull points show the guards fought back rather than being sunk for free.
        Assert.True(Game.playerShip.myHealth.HP < Game.playerShip.myHealth.HP_MAX);
        screen = Do("screen");
        Assert.Contains("IslandReward/IslandName: Gull Rock", screen);
        Assert.Contains("IslandReward/RewardGrid/Slots0/MoneySlot(Clone)/Amount: 12,000", screen);
        Assert.Contains("IslandReward/RewardGrid/Slots1/MoneySlot(Clone)/Amount: 10", screen);
        // Once the reward shows, the status panel is gone.
        Assert.DoesNotContain("IslandStatus/", screen);
        Assert.InRange((long)Data.gold, 17000L, 18000L);   // with what crates were picked up
        // 60 is the 50 diamonds the save starts with, as the Coral Bay test sees after a capture
        // with no diamond slot, plus the 10 in reward slot 1.
        Assert.Equal(60L, (long)Data.diamond);

        Do("wait 5");
        // Five seconds on, the reward popup is up and the game is paused at time scale 0. Closing
        // it restores 1.
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Popup(UI_Manager.Instance.ui_mainGame.ui_islandRewardPopup));
        Do("tap UI_IslandRewardPopup.Close");
        Do("wait 1");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Popup(UI_Manager.Instance.ui_mainGame.ui_islandRewardPopup));
        Assert.True(island.myDock.collider.enabled);

        // The reboot checks that the clear, both currencies and the count-based unlocks were
        // saved, and that the island returns with no guards and an open dock.
        Boot();
        Do("wait 3");
        var info = PlayerInfo.Instance;
        Assert.True(info.GetIsClearIsland(1));
        Assert.InRange((long)Data.gold, 17000L, 18000L);
        Assert.Equal(60L, (long)Data.diamond);
        Assert.True(info.IsHaveSubShip(EShipType.Cannon));   // unlocks at 2 islands
        Assert.False(info.IsHaveSubShip(EShipType.Gas));     // at 3
        Assert.True(info.IsHaveFlag(3) && info.IsHaveFlag(7));  // island flags for 1 and 2 islands
        Assert.False(info.IsHaveFlag(11));                      // for 3
        Assert.Equal(0, IslandOf(1).GetCurrentEnemyCount);
        Assert.True(IslandOf(1).myDock.collider.enabled);
    }

    [Fact]
    public void J13_CapturingCoralBayGivesCrewCardsOfItsGradeInsteadOfDiamonds()
    {
        // Coral Bay's reward has only a gold slot. The diamonds stay at 50, and sailor cards
        // arrive instead.
        StartDocked(300);
        SetSail();
        var sailors = MyInventoryDataManager.Instance.myData.mySailorDataList;
        // The sailor list is held by reference and summed before the capture, so the later sum
        // measures only the cards the capture added.
        int cardsBefore = sailors.Sum(s => s.haveCount);
        var island = IslandOf(2);
        PlaceOffDock(island, 75);
        Assert.True(SinkGuards(island, 0, 300));

        string screen = Do("screen");
        Assert.Contains("IslandReward/RewardGrid/Slots0/MoneySlot(Clone)/Amount: 32,000", screen);
        Assert.DoesNotContain("Slots1/MoneySlot", screen);
        Assert.Equal(50L, (long)Data.diamond);
        Assert.InRange((long)Data.gold, 37000L, 38000L);   // with what crates were picked up
        // Assert.Single over every sailor holding cards means no other type may hold cards here.
        // got[0] is the one type that received all three cards, and its base grade must be bClass.
        var got = sailors.Where(s => s.haveCount > 0).ToList();
        Assert.Equal(cardsBefore + 3, sailors.Sum(s => s.haveCount));
        Assert.Single(got);
        Assert.Equal(EGrade.bClass, SailorDataManager.Instance.GetSailorBaseData(got[0].sailorType).grade);
        Do("tap UI_IslandRewardPopup.Close");
        Do("wait 1");
        Assert.Equal(1f, Time.timeScale);

        Boot();
        Do("wait 3");
        // After the reboot that same type still holds exactly 3, so the inventory change was
        // saved.
        Assert.Equal(3, MyInventoryDataManager.Instance.GetMySailorData(got[0].sailorType).haveCount);
        Assert.True(PlayerInfo.Instance.GetIsClearIsland(2));
    }

    [Fact]
    public void J13_ARewardAddedToTheCaptureRewardsTakesTheNextFreeSlot()
    {
        StartDocked(300);
        SetSail();
        var island = IslandOf(1);
        PlaceOffDock(island, 75);
        Do("wait 1");
        // Each guard is hit for its full current HP, sinking all of them at once without sailing.
        foreach (var guard in island.GetComponentsInChildren<ShipBase>()) guard.myHealth.Hit(guard.myHealth.HP);
        Assert.True(RunUntil(() => Popup(UI_Manager.Instance.ui_mainGame.ui_islandRewardPopup), 10));
        // AddItemSlot is called directly on the open popup's grid. The capture already filled
        // slots 0 and 1, so the 500 gold must land in Slots2.
        UI_Manager.Instance.ui_mainGame.ui_islandRewardPopup.RewardGrid.AddItemSlot(EMonenyType.gold, 500);
        string screen = Do("screen");
        Assert.Contains("IslandReward/RewardGrid/Slots0/MoneySlot(Clone)/Amount: 12,000", screen);
        Assert.Contains("IslandReward/RewardGrid/Slots1/MoneySlot(Clone)/Amount: 10", screen);
        Assert.Contains("IslandReward/RewardGrid/Slots2/MoneySlot(Clone)/Amount: 500", screen);
    }

    [Fact]
    public void J13_TheIslandStatusShowsOnlyWithin100OfAnUnclearedIslandsDock()
    {
        StartDocked(10);
        SetSail();
        var status = UI_Manager.Instance.ui_mainGame.ui_islandStatus;
        // The distances straddle the 100 threshold: 110 hidden, 95 shown, 120 hidden again. The
        // 1.5-second waits give the status time to update after each jump.
        PlaceOffDock(IslandOf(1), 110);
        Do("wait 1.5");
        Assert.False(Popup(status));
        PlaceOffDock(IslandOf(1), 95);
        Do("wait 1.5");
        Assert.True(Popup(status));
        PlaceOffDock(IslandOf(1), 120);
        Do("wait 1.5");
        Assert.False(Popup(status));
        // Port Haven is cleared: no status however near.
        PlaceOffDock(IslandOf(0), 50);
        Do("wait 1.5");
        Assert.False(Popup(status));
    }

    // ---------- J14 dock and leave ----------

    [Fact]
    public void J14_SailingIntoACapturedIslandsDockOffersEntryEnterDocksAndSavesItSettingSailResumesSpawning()
    {
        // Island 1 is pre-cleared so its dock is open, and waves: true lets enemy waves spawn once
        // the fleet is away from home.
        StartDocked(60, waves: true, cleared: 1);
        // The destination is set through the world map: open it, open island 1's popup, set the
        // destination, close it. destinationIslandId then holds 1.
        Do("tap UI_Manager.WorldMapSetActive true");
        UI_Manager.Instance.ui_worldMap.islandWorldmapDic[1].OpenPopup();   // as its map icon's button does
        Do("tap UI_WorldMapPopup.SetDestination");
        Do("tap UI_Manager.WorldMapSetActive false");
        Assert.Equal(1, Data.destinationIslandId);

        SetSail();
        Assert.False(Game.IsInIsland);
        Assert.True(EnemySpawnManager.Instance.isSpawnPause);   // still within 90 of Port Haven's dock
        var dock = IslandOf(1).myDock;
        PlaceOffDock(IslandOf(1), 45);
        // 45 off Gull Rock's dock is far from Port Haven, so spawning resumes. The test waits up
        // to 20 seconds for a wave to exist, so entering can be seen to clear it.
        Assert.True(RunUntil(() => EnemySpawnManager.Instance.spawnEnemyList.Count > 0, 20));   // a wave, now far from home

        // The pad is held toward the dock until its trigger raises the entry popup; "drag TouchPad
        // 0 0" then releases it.
        SteerToward(dock.transform.position);
        Assert.True(RunUntil(() => Popup(UI_Manager.Instance.ui_enterIslandPopup), 20));
        Do("drag TouchPad 0 0");
        Assert.Contains("EnterIsland/Island: Gull Rock", Do("screen"));
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(-1, Data.destinationIslandId);   // arrived at the destination

        // The interstitial counter is sampled before Enter, so the later check shows exactly one
        // ad shown on entering.
        int ads = MoPub.InterstitialsShown;
        Do("tap UI_EnterIslandPopup.Enter");
        Do("wait 4");
        Assert.True(Game.IsInIsland);
        Assert.Same(dock, Game.anchoredDock);
        Assert.Equal(1f, Time.timeScale);
        // Entering the island removes the wave spawned earlier.
        Assert.Empty(EnemySpawnManager.Instance.spawnEnemyList);
        Assert.Equal(ads + 1, MoPub.InterstitialsShown);
        string screen = Do("screen");
        Assert.Contains("Island/IslandName: Gull Rock", screen);
        Assert.Contains("Island/SetSail/Label: Set Sail", screen);

        // After a reboot the fleet is still docked at island 1, and the destination stays cleared.
        Boot();
        Do("wait 3");
        Assert.True(Game.IsInIsland);
        Assert.Equal(1, Game.anchoredDock.myIsland.status.islandId);
        Assert.Equal(1, (int)Data.selectedIslandId);
        Assert.Equal(-1, Data.destinationIslandId);

        Vector3 berth = Fleet.transform.position;
        Do("tap UI_MainGame.OutIsLand");
        Do("wait 6.5");
        Assert.False(Game.IsInIsland);
        // After 6.5 seconds the fleet is 20 to 36 from its berth. Spawning stays paused until it
        // is 100 off the dock, and at that distance it unpauses within 0.1 seconds.
        Assert.InRange((Fleet.transform.position - berth).magnitude, 20f, 36f);
        Assert.True(EnemySpawnManager.Instance.isSpawnPause);
        Assert.Contains("Sea/Skills", Do("screen"));
        PlaceOffDock(IslandOf(1), 100);
        Do("wait 0.1");
        Assert.False(EnemySpawnManager.Instance.isSpawnPause);
    }

    [Fact]
    public void J14_ClosingTheEntryOffersItAgainOnlyOnTheNextArrivalAndKeepsAnotherDestination()
    {
        // The destination is island 2 while the fleet arrives at island 1, showing that only
        // arriving at the destination itself clears it.
        StartDocked(60, cleared: 1);
        Data.destinationIslandId = 2;
        SetSail();
        var dock = IslandOf(1).myDock;
        // 30 off the dock is close enough to reach the trigger within the 20-second wait.
        PlaceOffDock(IslandOf(1), 30);
        SteerToward(dock.transform.position);
        Assert.True(RunUntil(() => Popup(UI_Manager.Instance.ui_enterIslandPopup), 20));
        Do("drag TouchPad 0 0");
        Assert.Equal(2, Data.destinationIslandId);

        Do("tap UI_EnterIslandPopup.Close");
        Do("wait 1");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Game.IsInIsland);
        Assert.False(Popup(UI_Manager.Instance.ui_enterIslandPopup));
        Do("wait 2");   // still inside the trigger: not offered again
        Assert.False(Popup(UI_Manager.Instance.ui_enterIslandPopup));

        // Moving 60 out leaves the trigger, so the next approach counts as a new arrival and the
        // popup is offered again.
        PlaceOffDock(IslandOf(1), 60);
        Do("wait 1");
        SteerToward(dock.transform.position);
        Assert.True(RunUntil(() => Popup(UI_Manager.Instance.ui_enterIslandPopup), 20));
        Do("drag TouchPad 0 0");
    }

    [Fact]
    public void J14_TheDockOfAnUnclearedIslandIsClosed()
    {
        // Island 3 is not cleared. The fleet is steered at its dock for five seconds, then the pad
        // is released, and neither an entry popup nor docking may follow.
        StartDocked(10);
        SetSail();
        var dock = IslandOf(3).myDock;
        PlaceOffDock(IslandOf(3), 25);
        SteerToward(dock.transform.position);
        Do("wait 5");
        Do("drag TouchPad 0 0");
        Assert.False(Popup(UI_Manager.Instance.ui_enterIslandPopup));
        Assert.False(Game.IsInIsland);
    }

    // ---------- J15 world bosses ----------

    /// <summary>Keeps the fleet broadside to the boss within cannon range, as a captain steering round it would.</summary>
    void FightAlongside(Boss boss, float seconds, Action everyStep = null)
    {
        // `boss` in the condition uses Unity's object test, so the loop ends as soon as the boss
        // is destroyed, as well as after `seconds` in half-second steps.
        for (float t = 0; t < seconds && boss; t += 0.5f)
        {
            Vector3 d = Fleet.transform.position - boss.transform.position;
            d.y = 0;
            // The distance is measured flat, with y zeroed. Past 32 the fleet jumps to 25 on the
            // boss's +z side at yaw 90, facing +x, so the boss lies off its side. A gap of 40
            // triggers the jump; one of 30 does not.
            if (d.magnitude > 32) Place(boss.transform.position + Vector3.forward * 25, 90);
            Do("wait 0.5");
            // everyStep runs after each half-second wait, so the caller can sample state during
            // the fight.
            everyStep?.Invoke();
        }
    }

    [Theory]
    [InlineData(1, 150, typeof(Kraken), typeof(KrakenMini), "Boss_1_1_0")]
    [InlineData(2, 450, typeof(Shark), typeof(SharkMouse), "Boss_1_2_0")]
    public void J15_AWorldBossFightsDiesOncePaysItsRewardAndStaysBeaten(int world, int level, Type kind, Type spawnedByAPattern, string bossKey)
    {
        // World 1 starts at island 0 with nothing extra cleared. World 2 starts at island 4 with
        // island 4 marked cleared, so the fleet can start docked there.
        StartDocked(level, world, world == 1 ? 0 : 4, cleared: world == 1 ? new int[0] : new[] { 4 });
        SetSail();
        var boss = (Boss)UnityEngine.Object.FindObjectOfType(kind);
        Assert.NotNull(boss);
        Assert.Equal(bossKey, boss.status.bossKey);
        var health = boss.GetComponent<Health>();
        int full = health.HP;
        var map = UI_Manager.Instance.ui_worldMap.gameObject;
        // Exactly one BossPosition marker exists on the world map before the fight.
        Assert.Single(Named(map.transform), n => n == "BossPosition(Clone)");

        bool patternRan = false, hurt = false, deadLegAttacked = false;
        int crates = 0;   // the most seen at once: a crate the fleet picks up goes
        Action step = () =>
        {
            // The flags only ever turn on. patternRan is set once any object of the row's pattern
            // type is seen, and hurt once HP is below its starting value while the boss lives.
            patternRan |= UnityEngine.Object.FindObjectOfType(spawnedByAPattern) != null;
            hurt |= boss && health.HP < full;
            // Looks for a dead KrakenLeg with its AttackRange child active. For the Shark row
            // there are no legs, so this stays false.
            deadLegAttacked |= UnityEngine.Object.FindObjectsOfType<KrakenLeg>().Any(l => l.IsDie && l.transform.Find("AttackRange").gameObject.activeSelf);
            // Keeps the highest RootBox count seen at any one sample, since crates the fleet
            // collects disappear.
            crates = Math.Max(crates, UnityEngine.Object.FindObjectsOfType<RootBox>().Length);
        };
        FightAlongside(boss, 200, step);
        Assert.False(boss);
        Assert.True(patternRan && hurt);
        Assert.False(deadLegAttacked);   // a tentacle dying with its boss shows no new attack marker
        Assert.False(Game.IsBossFighting);
        // Two more half-second samples after the death give the reward crates time to appear
        // before they are counted.
        for (int i = 0; i < 2; i++) { Do("wait 0.5"); step(); }
        Assert.Equal(10, crates);   // one reward
        Assert.True(PlayerInfo.Instance.GetIsClearBoss(bossKey));
        Assert.DoesNotContain(Named(map.transform), n => n == "BossPosition(Clone)");
        Assert.Single(Named(map.transform), n => n == "BossClear(Clone)");

        // After the reboot no Boss object is spawned, and the map keeps exactly one cleared
        // marker.
        Boot();
        Do("wait 3");
        Assert.Null(UnityEngine.Object.FindObjectOfType<Boss>());
        Assert.Single(Named(map.transform), n => n == "BossClear(Clone)");
    }

    [Fact]
    public void J15_LeavingABossFightHealsTheBossAndRaisesItsCannonTentaclesAgain()
    {
        StartDocked(150);
        SetSail();
        var kraken = UnityEngine.Object.FindObjectOfType<Kraken>();
        var health = kraken.GetComponent<Health>();
        // Fights in one-second calls, up to 200 of them, until HP falls below half of HP_MAX. The
        // half uses integer division, so an HP_MAX of 1001 gives a threshold of 500.
        for (int i = 0; i < 200 && health.HP >= health.HP_MAX / 2; i++) FightAlongside(kraken, 1);
        Assert.True(health.HP < health.HP_MAX / 2);
        Assert.True(Game.IsBossFighting);

        // Jumps 150 out along +z from the kraken, far enough that the fight ends within half a
        // second.
        Place(kraken.transform.position + Vector3.forward * 150, 0);
        Do("wait 0.5");
        Assert.False(Game.IsBossFighting);
        Assert.Equal(health.HP_MAX, health.HP);
        // After leaving the fight, all four cannon tentacles are back, each with a Krakennon under
        // it, and the boss is not recorded as cleared.
        Assert.Equal(4, UnityEngine.Object.FindObjectsOfType<KrakenLeg>().Count(l => l.GetComponentInChildren<Krakennon>() != null));
        Assert.False(PlayerInfo.Instance.GetIsClearBoss("Boss_1_1_0"));
    }

    /// <summary>A boss no map places yet, spawned off the fleet's bow as WorldManager spawns one.</summary>
    static T SpawnBoss<T>(EBoss type, int level, float ahead) where T : Boss
    {
        // Places the prefab `ahead` units along the fleet's forward at sea level with no rotation.
        // The status is given the type, level and that position, and no map marker or save entry
        // is made.
        Vector3 pos = Fleet.transform.position + Fleet.transform.forward * ahead;
        pos.y = 0;
        var boss = UnityEngine.Object.Instantiate(BossDataManager.Instance.GetBossData(type).bossSrc, pos, Quaternion.identity).GetComponent<T>();
        boss.status = new BossStatus { bossType = type, bossLevel = level, position = pos };
        return boss;
    }

    [Fact]
    public void J15_TheSirensShockwaveDealsItsShockDamage()
    {
        StartDocked(150);
        SetSail();
        // A level-30 siren is spawned 45 ahead of the fleet.
        var siren = SpawnBoss<Siren>(EBoss.Siren, 30, 45);
        var hull = GameManager.Instance.playerShip.myHealth;
        Assert.True(RunUntil(() => siren.sirenEmp.gameObject.activeSelf, 5));
        // HP is read only once the shockwave is active, and the drop is measured when it switches
        // off, so earlier damage is not counted.
        int before = hull.HP;
        Assert.True(RunUntil(() => !siren.sirenEmp.gameObject.activeSelf, 5));
        // Nothing else reaches the fleet 45 out while the wave spreads; the shock is a twentieth of the level's health.
        Assert.Equal(ShipDataManager.Instance.mainShipData.dataArray[29].Health / 20, before - hull.HP);
    }

    [Fact]
    public void J15_ATurtleLeafWithoutAWarningStartsHiddenAndStillStrikes()
    {
        StartDocked(150);
        // The leaf is copied under an inactive holder, so its components do not start up while its
        // warning child still exists.
        var holder = new GameObject("Holder");
        holder.SetActive(false);
        var leaf = UnityEngine.Object.Instantiate(BossDataManager.Instance.GetBossData(EBoss.Turtle).bossSrc.transform.Find("TurtleLeaf0").gameObject, holder.transform);
        // The warning is removed with DestroyImmediate before the holder is activated, so the leaf
        // starts up without one.
        UnityEngine.Object.DestroyImmediate(leaf.transform.Find("warning").gameObject);
        holder.SetActive(true);
        var splash = leaf.transform.Find("WaterSplash03").gameObject;
        // The splash starts hidden; Attack must show it and hide it again, each within two
        // seconds.
        Assert.False(splash.activeSelf);
        leaf.GetComponent<TurtleLeaf>().Attack();
        Assert.True(RunUntil(() => splash.activeSelf, 2));
        Assert.True(RunUntil(() => !splash.activeSelf, 2));
    }

    [Fact]
    public void J15_AHitBoxThatStrikesOnlyOnceStrikesAgainEachTimeItIsSwitchedOn()
    {
        StartDocked(450, 2, 4, cleared: 4);
        SetSail();
        // Reads the shark's private hitFin field.
        var fin = (Hit)SceneKit.Get(UnityEngine.Object.FindObjectOfType<Shark>(), "hitFin");
        fin.isOnlyOnceAttack = true;   // one ship per dash
        int hits = 0;
        fin.hitAction += h => hits++;
        for (int dash = 1; dash <= 2; dash++)
        {
            // Each pass puts the fleet on the fin, switches the fin on for 0.1 seconds and then
            // off. The hit count must equal the pass number: one, then two.
            Place(fin.transform.position, 0);
            fin.gameObject.SetActive(true);
            Do("wait 0.1");
            fin.gameObject.SetActive(false);
            Assert.Equal(dash, hits);
        }
    }

    // ---------- J16 patrols ----------

    [Fact]
    public void J16_APatrolSailsItsCourseFightsWhenNearAndWhenSunkDropsLootAndShowsItsRespawnTime()
    {
        StartDocked(50);
        SetSail();
        // The patrol is the only enemy controller with three escorts.
        var patrol = UnityEngine.Object.FindObjectsOfType<ShipEnemyController>().Single(e => e.subShipList.Count == 3);
        var leader = patrol.GetComponent<ShipBase>();
        Assert.Equal(50, (int)leader.myLevel);
        Vector3 second = new Vector3(-150, 0, -400);
        float before = (patrol.transform.position - second).magnitude;
        Do("wait 10");
        // The distance to the point (-150, 0, -400) must shrink by more than 30 within 10 seconds.
        Assert.True((patrol.transform.position - second).magnitude < before - 30);   // under way along its course

        var combat = UI_Manager.Instance.ui_mainGame.ui_patrolCombatStatus;
        Assert.False(Popup(combat));
        // Placed 25 ahead of the patrol, turned 90 degrees from its heading, where it must engage.
        Place(patrol.transform.position + patrol.transform.forward * 25, patrol.transform.eulerAngles.y + 90);
        Do("wait 1");
        Assert.True(Popup(combat));
        int hp = Game.playerShip.myHealth.HP;
        // Waits up to 120 seconds for the leader to be destroyed, using Unity's object test.
        Assert.True(RunUntil(() => !leader, 120));
        Assert.True(Game.playerShip.myHealth.HP < hp);
        Assert.False(Popup(combat));
        Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<RootBox>());
        // The respawn cool time is between 290 and 300 seconds, so the map clock below reads 4:5x.
        Assert.InRange(CoolTimeManager.GetLeftCoolTime("Patrol_1_1_0").TotalSeconds, 290, 300);

        Do("tap UI_Manager.WorldMapSetActive true");
        Do("wait 1");
        Assert.Matches(@"Markers/PatrolCoolTime\(Clone\)/Value: 4:5\d", Do("screen"));

        Boot();   // not back while its time runs
        Do("wait 3");
        Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<ShipEnemyController>(), e => e.subShipList.Count == 3);
    }

    [Fact]
    public void J16_APatrolThatSpotsTheFleetBeyondCannonRangeLeavesItsCourseToChaseIt()
    {
        StartDocked(50);
        SetSail();
        var patrol = UnityEngine.Object.FindObjectsOfType<ShipEnemyController>().Single(e => e.subShipList.Count == 3);
        // 40 to the patrol's right with the same heading. The patrol must pick a target within 2
        // seconds and close to under 30 within 20.
        Place(patrol.transform.position + patrol.transform.right * 40, patrol.transform.eulerAngles.y);
        Assert.True(RunUntil(() => patrol.targetEnemy != null, 2));
        Assert.True(RunUntil(() => (patrol.transform.position - Fleet.transform.position).magnitude < 30, 20), "kept to its course");
    }

    [Fact]
    public void J16_AfterTheFleetSinksAndRespawnsThePatrolLeadsOnlyItsNewEscorts()
    {
        StartDocked(50);
        SetSail();
        var patrol = UnityEngine.Object.FindObjectsOfType<ShipEnemyController>().Single(e => e.subShipList.Count == 3);
        // The escorts are copied with ToList, so the later check compares against the first set
        // and not the live list.
        var first = patrol.subShipList.ToList();
        SinkFlagship();
        Assert.True(RunUntil(() => Popup(UI_Manager.Instance.ui_mainGame.deadAskPopupObj), 10));
        // Closing the death popup without continuing sends the fleet back to an island. The patrol
        // then holds three escorts, none of them destroyed and none from the first set.
        Do("tap UI_DeadAskPopup.JustClose");
        Assert.True(RunUntil(() => Game.IsInIsland, 5));
        Do("wait 1");
        Assert.Equal(3, patrol.subShipList.Count);
        Assert.All(patrol.subShipList, s => Assert.True(s != null && !first.Contains(s)));
    }

    [Fact]
    public void J16_APatrolOnCoolTimeStaysInItsOwnWorldWhenTheFleetSailsToAnother()
    {
        StartDocked(50);
        // A 125-second cool time and a reboot keep the patrol off the sea when world 1 loads.
        CoolTimeManager.AddCooltimeSecondFromNow("Patrol_1_1_0", 125);
        Boot();
        Do("wait 3");
        SetSail();
        // The fleet moves to world 2 while the patrol's cool time still runs, so no patrol clock
        // shows on that map.
        Do("tap GameManager.LoadWorld 2 2");
        Do("wait 2");
        Do("tap UI_Manager.WorldMapSetActive true");
        Assert.DoesNotContain("PatrolCoolTime", Do("screen"));
        // Setting the cool time to one second in the past ends it. After half a second, no
        // controller in world 2 may carry that patrol's key, read from its private myPatrolStatus.
        CoolTimeManager.AddCooltimeSecondFromNow("Patrol_1_1_0", -1);
        Do("wait 0.5");
        Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<ShipEnemyController>(),
            e => (SceneKit.Get(e, "myPatrolStatus") as PatrolStatus)?.patrolKey == "Patrol_1_1_0");
    }

    [Fact]
    public void J16_APatrolWhoseTimeRanOutSailsAgainWhenTheMapIsOpened()
    {
        StartDocked(50);
        CoolTimeManager.AddCooltimeSecondFromNow("Patrol_1_1_0", 3);   // real seconds, as the timer counts
        Boot();
        Do("wait 3");
        // Counts live patrols as controllers with exactly three escorts.
        Func<int> patrols = () => UnityEngine.Object.FindObjectsOfType<ShipEnemyController>().Count(e => e.subShipList.Count == 3);
        Assert.Equal(0, patrols());
        Do("tap UI_Manager.WorldMapSetActive true");
        Do("wait 0.5");
        // Opening the map shows a clock between 0:00 and 0:03, and no patrol spawns yet.
        Assert.Matches(@"PatrolCoolTime\(Clone\)/Value: 0:0[0-3]", Do("screen"));
        Assert.Equal(0, patrols());
        // Thread.Sleep waits out the real time left plus 0.1 seconds, because the cool time counts
        // real seconds rather than engine time. Math.Max keeps the delay from going negative if
        // the time is already up.
        System.Threading.Thread.Sleep(TimeSpan.FromSeconds(Math.Max(0, CoolTimeManager.GetLeftCoolTime("Patrol_1_1_0").TotalSeconds) + 0.1));
        Do("wait 0.5");
        Assert.DoesNotContain("PatrolCoolTime", Do("screen"));
        // With the map still open, half a second later the clock is gone and exactly one patrol
        // sails.
        Assert.Equal(1, patrols());
    }
}
