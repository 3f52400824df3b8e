/*
 * Drives the fleet through voyages with scripted input. Each test starts from a save docked at
 * island 0 and sails out. It then steers with the touch pad or panel and spawns or places enemies.
 * Finally it reads ship transforms, spawn lists, saved player data and the screen dump to check
 * steering, zoom, waves, targeting, loot and the revive popup. The helpers SetSail, SailTo,
 * SinkBeside and SinkOneOfTheFirstWave expect a StartVoyage first. Most checks lean on
 * EngineLoop.RunUntil, which advances the game until a condition holds or the given seconds run
 * out.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>J5–J8: steering, enemy waves, loot, death at sea.</summary>
public class CombatTests : GameTest
{
    /// <summary>A save whose intro and tutorial were seen (so waves run), changed by the caller, docked at island 0.</summary>
    void StartVoyage(Action<MyData> save = null)
    {
        // isWatchedTutorial is set before the caller's change runs, so a caller can turn it back
        // off, as the J6 no-wave test does.
        StartAtSavedIsland(md => { md.isWatchedTutorial = true; save?.Invoke(md); });
    }

    /// <summary>Leaves the island by its button and waits for the touch panel (the camera turns back for 5 s).</summary>
    void SetSail()
    {
        // The tap's reply is expected to be empty; the 6 s wait outlasts the 5 s camera turn.
        Assert.Equal("", Do("tap UI_MainGame.OutIsLand"));
        Do("wait 6");
    }

    static GameManager Game => GameManager.Instance;
    static ShipBase Flagship => GameManager.Instance.playerShip;
    static MyData Saved => PlayerInfo.Instance.myData;

    [Fact]
    public void J5_DraggingThePadSteersTheFleetAndADoubleTapSailsOnItsOwn()
    {
        StartVoyage();
        SetSail();
        Vector3 start = Flagship.transform.position;
        // The pad stays hidden until the first drag.
        Assert.False(TouchPad.Instance.gameObject.activeInHierarchy);

        // Holding the pad at 1 0 pushes fully toward +x; after 8 s the flagship must face east
        // (forward.x above 0.9) and be more than 30 units on.
        Assert.Equal("", Do("drag TouchPad 1 0"));
        Assert.True(TouchPad.Instance.gameObject.activeInHierarchy);
        Do("wait 8");
        Assert.True(Flagship.transform.forward.x > 0.9f, "heading " + Flagship.transform.forward);
        Assert.True(Flagship.transform.position.x > start.x + 30, "at " + Flagship.transform.position);

        // Letting go at 0 0 hides the pad again after the wait. The single escort's slot is its
        // offset taken into the leader's space plus the leader's position, and the escort must be
        // within 6 units of it.
        Do("drag TouchPad 0 0");
        Do("wait 6");
        Assert.False(TouchPad.Instance.gameObject.activeInHierarchy);
        var escort = Game.playerShipController.subShipList.Single();
        Vector3 slot = escort.targetTrans.TransformVector(escort.offset) + escort.targetTrans.position;
        Assert.True((slot - escort.transform.position).magnitude < 6, "escort " + escort.transform.position + " slot " + slot);
        Vector3 stopped = Flagship.transform.position;
        // Two downward taps sent back to back count as a double tap. The flagship then sails south
        // on its own (forward.z below -0.9) by more than 20 units while the pad stays hidden.
        Do("drag TouchPanel 0 -1 tap");
        Do("drag TouchPanel 0 -1 tap");
        Do("wait 6");
        Assert.False(TouchPad.Instance.gameObject.activeInHierarchy);
        Assert.True(Flagship.transform.forward.z < -0.9f, "heading " + Flagship.transform.forward);
        Assert.True(Flagship.transform.position.z < stopped.z - 20, "at " + Flagship.transform.position);
    }

    [Fact]
    public void J5_TwoTapsFurtherApartThanADoubleTapDoNotSetSailAndATouchEndsAutoSailing()
    {
        StartVoyage();
        SetSail();
        Vector3 start = Flagship.transform.position;
        // 0.3 s between the two taps is wider than the double-tap window, so the flagship must
        // stay within 1 unit of where it was.
        Do("drag TouchPanel 0 -1 tap");
        Do("wait 0.3");
        Do("drag TouchPanel 0 -1 tap");
        Do("wait 3");
        Assert.True((Flagship.transform.position - start).magnitude < 1, "moved to " + Flagship.transform.position);

        // Back-to-back taps start auto sailing above 3 units a second. A plain touch at 0 0 then
        // ends it, and after 6 s the speed is under 0.5.
        Do("drag TouchPanel 0 -1 tap");
        Do("drag TouchPanel 0 -1 tap");
        Do("wait 3");
        Assert.True(Flagship.rigidbody.velocity.magnitude > 3);
        Do("drag TouchPanel 0 0");
        Do("wait 6");
        Assert.True(Flagship.rigidbody.velocity.magnitude < 0.5f, "still sailing at " + Flagship.rigidbody.velocity);
    }

    [Fact]
    public void J5_SailingWestSwitchesTheWorldsGridCellsOnAheadAndOffBehind()
    {
        StartVoyage();
        SetSail();
        // Port Haven's island object starts active and the wreck named Sunken inactive. Past x =
        // -60 both are on, and past -160 the port is switched off. The 0.5 s waits give the grid
        // time to switch cells.
        GameObject portHaven = Game.worldManager.GetIslandData(0).gameObject;
        GameObject wreck = HostApp.Find("Sunken").gameObject;
        Assert.True(portHaven.activeSelf);
        Assert.False(wreck.activeSelf);

        Do("drag TouchPad -1 0");
        Assert.True(EngineLoop.RunUntil(() => Flagship.transform.position.x < -60, 30));
        Do("wait 0.5");
        Assert.True(wreck.activeSelf);
        Assert.True(portHaven.activeSelf);
        Assert.True(EngineLoop.RunUntil(() => Flagship.transform.position.x < -160, 30));
        Do("wait 0.5");
        Assert.False(portHaven.activeSelf);
        Assert.True(wreck.activeSelf);
    }

    [Fact]
    public void J5_WheelAndPinchZoomStayWithin25And80AndAPinchLetsGoOfThePad()
    {
        StartVoyage();
        SetSail();
        Camera camera = Camera.main;
        // Worked: the start is 45, wheel 10 gives 55, and the pinch pushes past the cap and clamps
        // at 80. Wheel 5 then stays at 80, and wheel -3 gives 77, so each wheel unit moves the
        // size by one.
        Assert.Equal(45f, camera.orthographicSize);
        Do("wheel 10");
        Assert.Equal(55f, camera.orthographicSize);
        Do("pinch 600 100");
        Assert.Equal(80f, camera.orthographicSize);
        Do("wheel 5");
        Assert.Equal(80f, camera.orthographicSize);
        Do("wheel -3");
        Assert.Equal(77f, camera.orthographicSize);

        // The pad is held at full strength before the outward pinch. The pinch clamps the size at
        // 25 and drops ControlStrength from 1 to 0.
        Do("drag TouchPad 1 0");
        Assert.Equal(1f, TouchPad.Instance.ControlStrength);
        Do("pinch 100 900");
        Assert.Equal(25f, camera.orthographicSize);
        Assert.Equal(0f, TouchPad.Instance.ControlStrength);
        Do("wheel -5");
        Assert.Equal(25f, camera.orthographicSize);
    }

    static EnemySpawnManager Waves => EnemySpawnManager.Instance;

    [Fact]
    public void J6_AwayFromPortWavesMeetTheFleetWhoseCannonsSinkThemForLoot()
    {
        // A level 150 flagship takes its wave size from row 149 of the main ship sheet, one below
        // the level.
        StartVoyage(md => md.mainShipLevel = 150);
        SetSail();
        Do("drag TouchPad -1 0");
        // Spawning unpauses only once the flagship is more than 90 units from the anchored dock.
        // The first wave must then come 4.5 to 5.5 s after the unpause.
        Assert.True(EngineLoop.RunUntil(() => !Waves.isSpawnPause, 30));
        Assert.True((Game.anchoredDock.transform.position - Flagship.transform.position).magnitude > 90);
        float unpaused = Time.time;
        Assert.True(EngineLoop.RunUntil(() => Waves.spawnEnemyList.Count > 0, 10));
        Assert.InRange(Time.time - unpaused, 4.5f, 5.5f);
        var wave = Waves.spawnEnemyList.ToList();
        float factor = ShipDataManager.Instance.mainShipData.dataArray[149].Levelfactor;
        // Levelfactor truncated, or one more, is the wave size. Each enemy is level 10, starts
        // with the sheet's enemyHealth for its id at level 10, and appears 60 to 100 units from
        // the flagship.
        Assert.InRange(wave.Count, (int)factor, (int)factor + 1);
        foreach (var enemy in wave)
        {
            Assert.Equal(10, enemy.myLevel);
            Assert.Equal(ShipDataManager.Instance.GetShipSheetData(enemy.baseData.id, 10).enemyHealth, enemy.myHealth.HP);
            Assert.InRange((enemy.transform.position - Flagship.transform.position).magnitude, 60f, 100f);
        }

        // The fleet's cannons must sink one wave ship within 60 s, and a crate or chest must
        // appear within 5 s of that.
        Assert.True(EngineLoop.RunUntil(() => wave.Any(e => e == null || e.IsDie), 60), "no kill");
        Assert.True(EngineLoop.RunUntil(() => All<RootBox>().Length + All<RewardBox>().Length > 0, 5), "no loot");
        Assert.NotEmpty(All<UI_FireRange>());
        // Every fire-range marker must lie within 5 units, on the x-z plane, of the flagship or
        // one of its escorts.
        foreach (var range in All<UI_FireRange>())
            Assert.True(Game.playerShipController.subShipList.Select(s => s.transform).Append(Flagship.transform)
                .Any(t => Vector2.Distance(new Vector2(t.position.x, t.position.z), new Vector2(range.transform.position.x, range.transform.position.z)) < 5));
        Assert.True(EngineLoop.RunUntil(() => Flagship.myHealth.HP < Flagship.myHealth.HP_MAX, 60), "never hit");
        // hpBar and topBarImage are private fields read through SceneKit.Get; the bar's fill must
        // match HpRatio to 3 decimal places.
        var bar = (HpBar)SceneKit.Get(Flagship, "hpBar");
        Assert.Equal(Flagship.myHealth.HpRatio, ((Image)SceneKit.Get(bar, "topBarImage")).fillAmount, 3);
    }

    [Fact]
    public void J6_NoWaveComesBeforeTheTutorialIsWatchedAndTheFirstComesFiveSecondsAfter()
    {
        // With the tutorial unwatched, no enemy comes even 40 s out with spawning unpaused.
        // Finishing the tutorial starts the countdown: still none at 4.5 s, some by 5.5 s.
        StartVoyage(md => md.isWatchedTutorial = false);
        SetSail();
        Do("drag TouchPad 0 -1");
        Assert.True(EngineLoop.RunUntil(() => Flagship.transform.position.z < -50, 20));
        Do("drag TouchPad 0 0");
        Do("wait 40");
        Assert.False(Waves.isSpawnPause);
        Assert.Empty(Waves.spawnEnemyList);

        Assert.Equal("", Do("tap GameManager.AllTutorialOver"));
        Do("wait 4.5");
        Assert.Empty(Waves.spawnEnemyList);
        Do("wait 1");
        Assert.NotEmpty(Waves.spawnEnemyList);
    }

    [Fact]
    public void J6_AtFifteenEnemiesEachNewShipOfAWaveRemovesTheFarthest()
    {
        StartVoyage();
        SetSail();
        Do("drag TouchPad 0 -1");
        Assert.True(EngineLoop.RunUntil(() => Flagship.transform.position.z < -50, 20));
        Do("drag TouchPad 0 0");
        // Fifteen level-1 ships are parked in a column 100, 110 … 240 units north of the flagship,
        // which reaches the limit, so IsCanSpawnLimit is false. parked[14], at 240, is the
        // farthest.
        var parked = Enumerable.Range(0, 15).Select(i =>
        {
            var ship = Waves.Spawn(EShipType.Normal, 1);
            ship.transform.position = Flagship.transform.position + new Vector3(0, 0, 100 + 10 * i);
            Waves.AddEnemyList(ship);
            return ship;
        }).ToList();
        Assert.False(Waves.IsCanSpawnLimit);
        // When the next wave comes, each new ship removes the current farthest. A wave of 1 or 2
        // ships therefore keeps the count at 15 and leaves the nearest 13 parked ships in place.
        Assert.True(EngineLoop.RunUntil(() => parked[14] == null, 10));
        Do("wait 0.1");
        int added = Waves.spawnEnemyList.Count(e => !parked.Contains(e));
        Assert.InRange(added, 1, 2);
        Assert.Equal(15, Waves.spawnEnemyList.Count);
        Assert.Equal(15 - added, parked.Count(p => p != null));
        Assert.True(parked.Take(13).All(p => p != null));
    }

    [Fact]
    public void J6_WithoutSplashPoolsShotsThatMissStillGoAndBarrelsLeaveTheirGas()
    {
        StartVoyage();
        SetSail();
        var pools = ObjectPoolManager.Instance.objectPoolTable;
        pools.Remove("WaterSplash02");
        pools.Remove("WaterSplash03");   // no splash to be had
        // A gas ship 30 units to the flagship's right draws fire and drops gas barrels.
        var gasShip = Waves.Spawn(EShipType.Gas, 10);
        gasShip.transform.position = Flagship.transform.position + Flagship.transform.right * 30;
        Assert.True(EngineLoop.RunUntil(() => All<BarrelGas>().Length > 0, 30), "no gas");
        var shots = pools["Projectile"].ObjectList;
        // Once a projectile is live with its collider on, the gas ship is moved away so that the
        // shots miss. After 6 s every pooled projectile must be inactive again, even with no
        // splash pool to draw from.
        Assert.True(EngineLoop.RunUntil(() => shots.Any(s => s.activeSelf && s.GetComponent<Collider>().enabled), 10));
        gasShip.transform.position += Flagship.transform.right * 100;   // out of the shot's way and out of range
        Do("wait 6");
        Assert.All(shots, shot => Assert.False(shot.activeSelf));
    }

    [Fact]
    public void J6_AShipStaysATargetWhileAnyOfItsCollidersIsInRange()
    {
        StartVoyage();
        SetSail();
        var enemy = Waves.Spawn(EShipType.Normal, 10);
        // The sphere on the enemy's layer at local z 20 is a second hull collider. With the enemy
        // facing away, the bow sits 20 units farther out than the hull. Worked: at 15 the hull is
        // at 15 and the bow at 35; at 60 the hull itself is past the 45 range.
        var bow = new GameObject("Bow").AddComponent<SphereCollider>();   // a second hull collider 20 ahead
        bow.transform.SetParent(enemy.transform, false);
        bow.transform.localPosition = new Vector3(0, 0, 20);
        bow.gameObject.layer = enemy.gameObject.layer;
        Vector3 away = Flagship.transform.right;
        enemy.transform.rotation = Quaternion.LookRotation(away);
        enemy.transform.position = Flagship.transform.position + away * 15;
        Do("wait 0.1");
        var targets = Flagship.targetFinder.HealthHashSet;
        Assert.Contains(enemy.myHealth, targets);
        enemy.transform.position = Flagship.transform.position + away * 40;   // the bow leaves the 45 range, the hull stays
        Do("wait 0.1");
        Assert.Contains(enemy.myHealth, targets);
        enemy.transform.position = Flagship.transform.position + away * 60;
        Do("wait 0.1");
        Assert.DoesNotContain(enemy.myHealth, targets);
    }

    [Fact]
    public void J6_ABombShipBlowsUpOnAHullColliderOnTheShipsOwnRoot()
    {
        StartVoyage();
        SetSail();
        // The Body capsule is disabled and a sphere of the same radius is added on the ship's
        // root, so the hull collider is on the ship's own object. A suicide bomb 5 units ahead
        // must then be destroyed within 1 s and lower the flagship's HP.
        var body = Flagship.transform.Find("Body").GetComponent<CapsuleCollider>();
        body.enabled = false;
        Flagship.gameObject.AddComponent<SphereCollider>().radius = body.radius;   // the hull collider on the ship itself
        int hp = Flagship.myHealth.HP;
        var bomb = Waves.Spawn(EShipType.SuicideBomb, 10);
        bomb.transform.position = Flagship.transform.position + Flagship.transform.forward * 5;
        Do("wait 1");
        Assert.True(bomb == null, "did not blow up");
        Assert.True(Flagship.myHealth.HP < hp);
    }

    [Fact]
    public void J6_AHarpoonFarFromTheWorldsCentreReelsBackAtItsOwnSpeed()
    {
        StartVoyage();
        SetSail();
        // Moving the flagship 300 units south puts the fight far from the world's centre before
        // the harpoon ship is placed.
        Flagship.transform.position += new Vector3(0, 0, -300);
        var (ship, harpoon) = HarpoonAhead();
        Func<bool> hooked = () => (bool)SceneKit.Get(harpoon, "isConnecting");
        Assert.True(EngineLoop.RunUntil(hooked, 10), "never fired");
        // 8 s on the line, then back over some 20 units at 40 a second.
        Assert.True(EngineLoop.RunUntil(() => !hooked(), 9), "still reeling");
        // The harpoon ship is still afloat after the reel-in.
        Assert.NotNull(ship);
    }

    /// <summary>An enemy harpoon ship 20 ahead of the flagship, facing it.</summary>
    static (ShipBase, Harpoon) HarpoonAhead()
    {
        // The ship is placed 20 ahead and turned to look back along the flagship's forward, so its
        // harpoon points at the flagship.
        var ship = Waves.Spawn(EShipType.Harpoon, 10);
        ship.transform.position = Flagship.transform.position + Flagship.transform.forward * 20;
        ship.transform.rotation = Quaternion.LookRotation(-Flagship.transform.forward);
        return (ship, ship.GetComponentInChildren<Harpoon>());
    }

    [Fact]
    public void J6_TheHookedFlagshipIsLetGoWhenTheHarpoonShipTurnsToANearerShipAndSinks()
    {
        StartVoyage();
        SetSail();
        var (ship, harpoon) = HarpoonAhead();
        Assert.True(EngineLoop.RunUntil(() => (bool)SceneKit.Get(harpoon, "isConnecting"), 10), "never fired");
        Assert.Same(Flagship.myHealth, harpoon.Target);
        var escort = Game.playerShipController.subShipList.Single();
        // An escort 10 units in front of the harpoon ship is nearer than the flagship. The harpoon
        // ship must then sink within 5 s, and afterwards a pad drag east must move the flagship
        // more than 3 units in 3 s.
        escort.transform.position = ship.transform.position + ship.transform.forward * 10;   // sails in between
        Assert.True(EngineLoop.RunUntil(() => ship == null, 5), "not sunk");
        Vector3 held = Flagship.transform.position;
        Do("drag TouchPad 1 0");
        Do("wait 3");
        Assert.True((Flagship.transform.position - held).magnitude > 3, "still held");
    }

    /// <summary>Steers with the pad toward a point, re-aimed every 0.2 s as a thumb follows it, until done.</summary>
    bool SailTo(Func<Vector3> target, Func<bool> done, float seconds)
    {
        for (float t = 0; t < seconds; t += 0.2f)
        {
            if (done()) return true;
            Vector3 d = target() - Flagship.transform.position;
            // The pad's up is the camera's, which looks 10 degrees left of north.
            float a = Mathf.Atan2(d.z, d.x) - 10f * Mathf.Deg2Rad, r = Mathf.Clamp(d.magnitude / 20f, 0.3f, 1f);
            Do(FormattableString.Invariant($"drag TouchPad {r * Mathf.Cos(a):0.###} {r * Mathf.Sin(a):0.###}"));
            // Each pass runs at most 0.2 s of game time and stops early once done holds. The loop
            // therefore re-aims up to seconds / 0.2 times.
            EngineLoop.RunUntil(done, 0.2f);
        }
        return done();
    }

    /// <summary>
    /// Returns every live object of that type in the scene.
    /// </summary>
    static T[] All<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>();

    /// <summary>Sails west into the first wave and holds on until one of its ships sinks and drops its loot.</summary>
    void SinkOneOfTheFirstWave()
    {
        Do("drag TouchPad -1 0");
        // Up to 40 s for the first wave, then 60 s for a kill and 5 s for its loot.
        Assert.True(EngineLoop.RunUntil(() => Waves.spawnEnemyList.Count > 0, 40), "no wave");
        var wave = Waves.spawnEnemyList.ToList();
        Assert.True(EngineLoop.RunUntil(() => wave.Any(e => e == null || e.IsDie), 60), "no kill");
        Assert.True(EngineLoop.RunUntil(() => All<RootBox>().Length + All<RewardBox>().Length > 0, 5), "no loot");
    }

    [Fact]
    public void J7_AChestFromAKillFliesIntoAFreeSlotAndIsSaved()
    {
        // A bonus count of 200 goes with a kill that drops a single chest, and the count is
        // expected back at 0 after the kill.
        StartVoyage(md => { md.mainShipLevel = 150; md.rewardboxBonusPercentCount = 200; });
        SetSail();
        SinkOneOfTheFirstWave();
        var chest = All<RewardBox>().Single();
        Vector3 spot = chest.transform.position;
        Assert.Equal(0, (int)Saved.rewardboxBonusPercentCount);
        // Sailing stops when the chest object is destroyed. Slot 0 must then hold a level 10
        // chest, show it on screen, and keep its type and level across a Boot.
        Assert.True(SailTo(() => spot, () => chest == null, 40), "chest not reached");
        Do("drag TouchPad 0 0");
        Do("wait 3");
        var slot = Saved.rewardBoxStatus[0];
        Assert.NotNull(slot);
        Assert.Equal(10, slot.level);
        Assert.Contains("Chests/List/Slot1/Level: Lv.10", Do("screen"));

        Boot();
        Assert.Equal(slot.boxType, PlayerInfo.Instance.myData.rewardBoxStatus[0].boxType);
        Assert.Equal(10, PlayerInfo.Instance.myData.rewardBoxStatus[0].level);
    }

    /// <summary>Out at sea, a level-10 enemy of that type is sunk (as a hit does) that far to the fleet's right; gives its loot.</summary>
    (RootBox[] crates, RewardBox[] chests) SinkBeside(EShipType type, float distance)
    {
        SetSail();
        var enemy = Waves.Spawn(type, 10);
        enemy.transform.position = Flagship.transform.position + Flagship.transform.right * distance;
        Do("wait 0.1");
        // A hit of the enemy's full HP sinks it the way cannon fire does.
        enemy.myHealth.Hit(enemy.myHealth.HP);
        Assert.True(EngineLoop.RunUntil(() => All<RootBox>().Length + All<RewardBox>().Length > 0, 5), "no loot");
        // The extra second lets the whole drop appear before the crates and chests are collected.
        Do("wait 1");
        return (All<RootBox>(), All<RewardBox>());
    }

    [Theory]
    [InlineData(false, 15)]
    [InlineData(true, 30)]
    public void J7_SailingOverACratePaysTheKillsGoldTwiceOverWhileDoubleGoldRuns(bool doubled, long perCrate)
    {
        StartVoyage();
        // Double gold is started before the kill: each picked crate pays 15, or 30 while double
        // gold runs.
        if (doubled) Assert.Equal("", Do("tap UI_DoubleGet.Active"));
        var (crates, _) = SinkBeside(EShipType.Normal, 25);
        Assert.InRange(crates.Length, 3, 4);
        long before = (long)Saved.gold;
        var first = crates[0];
        Vector3 spot = first.transform.position;
        // Sailing stops when the first crate's collider goes off. The object must be gone 4 s
        // later.
        Assert.True(SailTo(() => spot, () => !first.collider.enabled, 40), "crate not reached");
        Do("drag TouchPad 0 0");
        Do("wait 4");
        Assert.True(first == null, "a picked crate stays");
        // Passing over one crate can pick up its neighbours too, so every crate that is destroyed
        // or has its collider off counts.
        int picked = crates.Count(c => c == null || !c.collider.enabled);
        Assert.Equal(before + picked * perCrate, (long)Saved.gold);
        // N0 with the invariant culture groups thousands with commas, e.g. 5045 shows as "5,045".
        Assert.Contains("Gold: " + (before + picked * perCrate).ToString("N0", System.Globalization.CultureInfo.InvariantCulture), Do("screen"));
    }

    [Fact]
    public void J7_WithEveryChestSlotTakenTheChestStaysAndThePanelSoundsItsAlarm()
    {
        StartVoyage(md =>
        {
            md.rewardboxBonusPercentCount = 200;
            // With these two slots filled, the test treats every chest slot as taken.
            md.rewardBoxStatus[0] = new RewardBoxStatus(ERewardBox.BRONZE, 3);
            md.rewardBoxStatus[1] = new RewardBoxStatus(ERewardBox.SILVER, 4);
        });
        var (_, chests) = SinkBeside(EShipType.Rapid, 25);
        var chest = chests.Single();
        var panel = UI_Manager.Instance.ui_mainGame.ui_chestPanel;
        var full = (GameObject)SceneKit.Get(panel, "fullTextObj");
        Vector3 spot = chest.transform.position;
        Assert.False(full.activeSelf);
        // The panel's private fullTextObj turning on is the stop signal. The chest must then
        // remain with its collider on, and both slots must keep their saved types.
        Assert.True(SailTo(() => spot, () => full.activeSelf, 40), "no alarm");
        Do("drag TouchPad 0 0");
        Do("wait 3");
        Assert.NotNull(chest);
        Assert.True(chest.collider.enabled);
        Assert.Equal(ERewardBox.BRONZE, Saved.rewardBoxStatus[0].boxType);
        Assert.Equal(ERewardBox.SILVER, Saved.rewardBoxStatus[1].boxType);
    }

    [Fact]
    public void J7_LootLeftAtSeaSinksCratesAfter61SecondsAndChestsAfter181()
    {
        StartVoyage(md => md.rewardboxBonusPercentCount = 200);
        var (crates, chests) = SinkBeside(EShipType.Normal, 40);
        // A Normal enemy sunk 40 to the right leaves 3 crates and one chest.
        Assert.Equal(3, crates.Length);
        Assert.Single(chests);
        // SinkBeside already waited about a second after the loot, so crates survive 59 more
        // seconds and are gone 2 s later.
        Do("wait 59");
        Assert.All(crates, c => Assert.True(c != null));
        Do("wait 2");
        Assert.All(crates, c => Assert.True(c == null));
        var chestTime = (UnityEngine.UI.Text)SceneKit.Get(chests[0], "leftTimeText");
        // Around 120 s left, the chest timer must read 1:50–1:59 or 2:00 on every frame for 60
        // frames.
        for (int i = 0; i < 60; i++, EngineLoop.Frame())
            Assert.Matches(@"^(1:5\d|2:00)$", chestTime.text);   // whole seconds, never "1:60"
        // About 180 s after the drop the chest is still there; 2 s later it has sunk.
        Do("wait 118");
        Assert.True(chests[0] != null);
        Do("wait 2");
        Assert.True(chests[0] == null);
    }

    static GameObject DeadAsk => UI_Manager.Instance.ui_mainGame.deadAskPopupObj.gameObject;

    [Fact]
    public void J8_SunkByAWaveTheFlagshipRevivesForTenDiamondsAtSeventyPercentAndASecondLossSendsItToPort()
    {
        // A saved HP of 8 starts the flagship nearly sunk, so a wave sinks it within 120 s. The
        // sinking destroys the flagship object and opens the revive popup.
        StartVoyage(md => md.lastLeftHp = 8);
        SetSail();
        Do("drag TouchPad -1 0");
        Assert.True(EngineLoop.RunUntil(() => DeadAsk.activeInHierarchy, 120), "not sunk");
        Assert.True(Flagship == null);
        Assert.Contains("DeadAsk/Title: Revive your flagship?", Do("screen"));

        // Reviving from 50 diamonds leaves 40. HP comes back at 70 % of max, truncated, with a
        // Windblast attached, and the fleet is still at sea.
        Assert.Equal("", Do("tap UI_DeadAskPopup.UseResurrection"));
        Do("wait 1");
        Assert.False(DeadAsk.activeInHierarchy);
        Assert.Equal(40, (long)Saved.diamond);
        Assert.Equal((int)(Flagship.myHealth.HP_MAX * 0.7f), Flagship.myHealth.HP);
        Assert.NotNull(Flagship.GetComponentInChildren<Windblast>());
        Assert.Contains("Diamond: 40", Do("screen"));
        Assert.False(Game.IsInIsland);

        // A second sinking shows no popup. The fleet is back at island 0 within 3 s with 10 % HP,
        // no interstitial ad is shown, and isWatchDieAskPopup is false.
        int interstitials = MoPub.InterstitialsShown;
        SinkFlagship();
        Assert.False(DeadAsk.activeInHierarchy);
        Assert.True(EngineLoop.RunUntil(() => Game.IsInIsland, 3));
        Assert.Equal(0, Game.anchoredDock.myIsland.status.islandId);
        Assert.Equal((int)(Flagship.myHealth.HP_MAX * 0.1f), Flagship.myHealth.HP);
        Do("wait 3");
        Assert.Equal(interstitials, MoPub.InterstitialsShown);
        Assert.Contains("IslandName: Port Haven", Do("screen"));
        Assert.False((bool)Saved.isWatchDieAskPopup);
    }

    [Fact]
    public void J8_ARevivalSpendsATicketBeforeDiamonds()
    {
        // A ticket is spent before diamonds: the ticket count drops to 0 and diamonds stay at 50.
        // The flagship revives within 5 units of its wreck at 70 % HP.
        StartVoyage(md => md.resurrectionTicket = 1);
        SetSail();
        Vector3 wreck = Flagship.transform.position;
        SinkFlagship();
        Assert.True(DeadAsk.activeInHierarchy);
        Do("tap UI_DeadAskPopup.UseResurrection");
        Assert.InRange(Vector3.Distance(wreck, Flagship.transform.position), 0f, 5f);   // revived where it sank
        Assert.Equal(0, (int)Saved.resurrectionTicket);
        Assert.Equal(50, (long)Saved.diamond);
        Assert.Equal((int)(Flagship.myHealth.HP_MAX * 0.7f), Flagship.myHealth.HP);
    }

    [Fact]
    public void J8_WithoutATicketAndTenDiamondsThereIsNoRevivalButAnAdRevivesAtThirtyPercent()
    {
        // With 9 diamonds and no ticket, the revive tap does nothing even after 8 s.
        StartVoyage(md => md.diamond = 9);
        SetSail();
        SinkFlagship();
        Do("tap UI_DeadAskPopup.UseResurrection");
        Do("wait 8");
        Assert.True(DeadAsk.activeInHierarchy);
        Assert.True(Flagship == null);
        Assert.Equal(9, (long)Saved.diamond);

        int videos = MoPub.RewardedVideosShown;
        // The ad path counts one rewarded video and revives at 30 % of max, still at sea.
        Do("tap UI_DeadAskPopup.ShowAds");
        Do("wait 1");
        Assert.Equal(videos + 1, MoPub.RewardedVideosShown);
        Assert.False(DeadAsk.activeInHierarchy);
        Assert.Equal((int)(Flagship.myHealth.HP_MAX * 0.3f), Flagship.myHealth.HP);
        Assert.False(Game.IsInIsland);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void J8_GivingUpOrLettingFiveSecondsPassRespawnsAtPortWithATenthOfTheHp(bool giveUp)
    {
        StartVoyage();
        SetSail();
        int interstitials = MoPub.InterstitialsShown;
        SinkFlagship();
        // Either path ends at port within 3 s with 10 % of max HP, saves that HP as lastLeftHp and
        // shows one interstitial. With the 492 max HP the repair tests use, that HP is 49.
        if (giveUp)
        {
            // The give-up button closes the popup and gives up.
            Assert.Equal("", Do("tap UI_DeadAskPopup.JustClose"));
            Assert.Equal("", Do("close UI_DeadAskPopup"));
        }
        else
        {
            // At 4.5 s the popup is still open; the 5 s lapse then sends the fleet to port.
            Do("wait 4.5");
            Assert.True(DeadAsk.activeInHierarchy);
        }
        Assert.True(EngineLoop.RunUntil(() => Game.IsInIsland, 3));
        Assert.Equal((int)(Flagship.myHealth.HP_MAX * 0.1f), Flagship.myHealth.HP);
        Assert.Equal((int)(Flagship.myHealth.HP_MAX * 0.1f), (int)Saved.lastLeftHp);
        Assert.Equal(interstitials + 1, MoPub.InterstitialsShown);
        Do("wait 3");
        Assert.False(DeadAsk.activeInHierarchy);
        Assert.Contains("IslandName: Port Haven", Do("screen"));
    }
}
