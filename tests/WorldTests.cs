/*
 * Checks gates and travel between worlds, the map file writer, weather, drifting scenery, hazards
 * and timed events by booting saved games and stepping the engine loop. Helpers set up the state:
 * StartAtSea sails out from the saved island, SinkFleet and LossIn damage or move ships directly,
 * AvoidSailor rewrites one crew entry, and SavedMap and Rounded read and normalise the JSON that
 * WorldMaker.Save writes. Timed behaviour is checked with EngineLoop.RunUntil, whose result says
 * whether the condition held before its time limit. Range checks on Time.time, distances and
 * angles follow.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Gates and worlds (J17), the map file tool (J18), weather and scenery (J19), hazards and timed events (J20).</summary>
public class WorldTests : GameTest
{
    /// <summary>As StartAtSavedIsland, then the fleet sails out of the dock (6 s) and lies still.</summary>
    void StartAtSea(Action<MyData> setup)
    {
        // The setup delegate is passed through to the saved-island boot. The sail-out is skipped
        // when the boot did not leave the fleet docked, and the 8 s wait covers the 6 s dock exit.
        StartAtSavedIsland(setup);
        if (GameManager.Instance.IsInIsland) { Do("tap UI_MainGame.OutIsLand"); Do("wait 8"); }
    }

    static void Near(Color expected, Color actual)
    {
        // Sums the absolute red, green and blue differences and ignores alpha: off by 0.005 in red
        // and 0.004 in green totals 0.009 and passes, while 0.006 and 0.005 total 0.011 and fail.
        Assert.True(Mathf.Abs(expected.r - actual.r) + Mathf.Abs(expected.g - actual.g) + Mathf.Abs(expected.b - actual.b) < 0.01f, $"{expected} != {actual}");
    }

    /// <summary>
    /// Reads a member by name through SceneKit.Get and casts it, so naming a member of another type
    /// makes the cast fail.
    /// </summary>
    static T Field<T>(object target, string name) { return (T)SceneKit.Get(target, name); }

    static GameManager Game => GameManager.Instance;

    /// <summary>Sinks every ship of the gate's fleet, as cannon fire would, and lets them go down (3.2 s).</summary>
    void SinkFleet(Gate gate)
    {
        // Each ship is hit for exactly its current HP, whatever its level.
        foreach (var ship in gate.GetComponentsInChildren<ShipBase>()) ship.myHealth.Hit(ship.myHealth.HP);
        // Four seconds covers the 3.2 s the summary gives for the ships to go down.
        Do("wait 4");
    }

    [Fact]
    public void J17_BeatingTheGateFleetOpensTheDoorAndSailingThroughBuildsWorldTwoAtItsLeftGate()
    {
        StartAtSea(d => { d.isWatchedTutorial = true; d.mainShipLevel = 150; });
        var gate = Game.worldManager.RightGate;
        // The fleet holds this eastward heading until the gate's panel is on screen; RunUntil
        // gives up after 120 s.
        Do("drag TouchPanel 1 -0.16");
        Assert.True(EngineLoop.RunUntil(() => Do("screen").Contains("World 2 Gate"), 120));
        // All five gate ships are alive and the door collider is still off. In these tests an
        // enabled doorCollider marks an open door, as the checks after clearing show.
        Assert.Contains("GateStatus/NotClear/LeftCount: 5/5", Do("screen"));
        Assert.False(gate.doorCollider.enabled);

        SinkFleet(gate);
        Assert.Contains("GateStatus/Clear/Label: The gate fleet is beaten. The doors open!", Do("screen"));
        // Clearing records both sides of the passage: world 1's gate 3 and world 2's gate 2, the
        // pair that the opposite table below links.
        Assert.True(PlayerInfo.Instance.GetIsClearDoor(1, 1, 3));
        Assert.True(PlayerInfo.Instance.GetIsClearDoor(1, 2, 2));

        // Still steering east: the ship sails into the door once it has swung open.
        Assert.True(EngineLoop.RunUntil(() => Game.worldManager.selectedWorldData.worldNum == 2, 40));
        // Entering the new world shows exactly one interstitial within 5 s of the switch.
        Assert.True(EngineLoop.RunUntil(() => MoPub.InterstitialsShown == 1, 5));
        var ship = Game.playerShip.transform.position;
        // The fleet arrives near x = -850 on the z = 0 line, at world 2's left gate.
        Assert.InRange(ship.x, -880f, -820f);
        Assert.InRange(ship.z, -3f, 3f);
        Do("tap UI_Manager.WorldMapSetActive true");
        string map = Do("screen");
        // The world map now lists world 2's island and not world 1's, with World 1 named behind
        // the left gate.
        Assert.Contains("IslandName: Ember Isle", map);
        Assert.DoesNotContain("Port Haven", map);
        Assert.Contains("LeftWorld: World 1", map);

        // After a reboot the cleared gate is rebuilt open with no fleet, so the clearing was
        // saved.
        Boot();
        Do("wait 3");
        var opened = GameManager.Instance.worldManager.RightGate;
        Assert.True(opened.doorCollider.enabled);
        Assert.Empty(opened.GetComponentsInChildren<ShipBase>());
    }

    [Fact]
    public void J17_TheGatePanelHidesWhenTheFlagshipSunkBesideTheGateRespawnsAtPort()
    {
        StartAtSea(d => { d.isWatchedTutorial = true; d.mainShipLevel = 150; });
        Do("drag TouchPanel 1 -0.16");
        Assert.True(EngineLoop.RunUntil(() => Do("screen").Contains("World 2 Gate"), 120));
        Do("drag TouchPanel 0 0");
        SinkFlagship();
        // Closing the death popup through JustClose must bring the fleet back to port within 5 s.
        Do("tap UI_DeadAskPopup.JustClose");
        Assert.True(EngineLoop.RunUntil(() => Game.IsInIsland, 5));
        Do("tap UI_MainGame.OutIsLand");
        Do("wait 8");
        Assert.DoesNotContain("World 2 Gate", Do("screen"));   // far from the gate, back at Port Haven
    }

    [Fact]
    public void J17_EveryPassageOfTheSixWorldsLeadsBackFromTheOppositeSide()
    {
        Boot();
        var maker = new GameObject("Maker").AddComponent<WorldMaker>();
        // opposite[d] is the gate index facing gate d in the neighbouring world, pairing 0 with 1
        // and 2 with 3. For example, world 1's gate 3 leads to world 2, so world 2's gate 2 must
        // lead back to world 1.
        int[] opposite = { 1, 0, 3, 2 };
        for (int w = 1; w <= 6; w++)
        {
            var world = maker.GetWorldData(1, w);
            Assert.Equal(w, world.worldNum);
            Assert.Equal(4, world.gateList.Count);
            for (int d = 0; d < 4; d++)
            {
                int to = world.gateList[d].worldNum;
                // A gate with worldNum 0 leads nowhere, must carry no enemy spawns, and is not
                // followed.
                if (to == 0) { Assert.Empty(world.gateList[d].enemySpawnList); continue; }
                var back = maker.GetWorldData(1, to).gateList[opposite[d]];
                Assert.Equal(w, back.worldNum);
                // Both ends of a passage must use the same enemy level.
                Assert.Equal(world.gateList[d].enemyLevel, back.enemyLevel);
            }
        }
    }

    [Fact]
    public void J17_ClearingAGateOpensTheWayBackAndEveryOtherGateIntoTheSameWorldOnly()
    {
        // Starts in world 3 with selectedIslandId set to -1; that world's only island is Mist
        // Harbor, and its right gate is cleared without sailing there.
        StartAtSea(d => { d.selectedWorldNum = 3; d.selectedIslandId = -1; });
        Assert.Equal("Mist Harbor", Game.worldManager.islandList.Single().status.nameText);
        var gate = Game.worldManager.RightGate;
        SinkFleet(gate);
        Assert.True(PlayerInfo.Instance.GetIsClearDoor(1, 3, 3));
        Assert.True(PlayerInfo.Instance.GetIsClearDoor(1, 4, 2));   // world 4's gate back to 3
        Assert.True(PlayerInfo.Instance.GetIsClearDoor(1, 5, 2));   // world 5's gate into 4
        Assert.False(PlayerInfo.Instance.GetIsClearDoor(1, 4, 3));  // world 4's gate on to 5
        Assert.False(PlayerInfo.Instance.GetIsClearDoor(1, 1, 3));
        // After a six-second wait only the cleared right gate is open, and the left gate stays
        // shut.
        Do("wait 6");
        Assert.True(gate.doorCollider.enabled);
        Assert.False(Game.worldManager.LeftGate.doorCollider.enabled);
    }

    [Fact]
    public void J17_AFleetBeatenOnlyInPartComesBackWholeWhenTheFleetRespawnsAfterDefeat()
    {
        StartAtSavedIsland();
        var gate = GameManager.Instance.worldManager.RightGate;
        var one = gate.GetComponentsInChildren<ShipBase>().First();
        // One of the five gate ships is sunk, leaving four alive.
        one.myHealth.Hit(one.myHealth.HP);
        Do("wait 4");
        Assert.Equal(4, gate.AliveEnemyCount);
        // After DieSure the fleet is back to five live ships within two seconds and the door is
        // not marked clear, so a partial win is not kept.
        Do("tap GameManager.DieSure");
        Do("wait 2");
        Assert.Equal(5, gate.AliveEnemyCount);
        Assert.Equal(5, gate.GetComponentsInChildren<ShipBase>().Length);
        Assert.False(PlayerInfo.Instance.GetIsClearDoor(1, 1, 3));
    }

    /// <summary>The map file WorldMaker.Save wrote under a temporary Application.dataPath, read back.</summary>
    WorldData SavedMap(string file)
    {
        // The path is the data path that SetDataPath sets, plus Resources/MapData. A missing file
        // gives null, which the no-island test asserts.
        string path = Path.Combine(DataFolder, "Assets", "Resources", "MapData", file);
        return File.Exists(path) ? JsonUtility.FromJson<WorldData>(File.ReadAllText(path)) : null;
    }

    /// <summary>JSON with its numbers to 3 places (transforms keep rotations as floats of their own).</summary>
    static string Rounded(string json)
    {
        // The pattern matches only numbers with a decimal point, with an optional exponent, so
        // integers pass unchanged. For example, 12.34567 becomes 12.346 and 1.5E-05 becomes 0.
        return System.Text.RegularExpressions.Regex.Replace(json, @"-?\d+\.\d+(E-?\d+)?",
            m => Math.Round(double.Parse(m.Value, System.Globalization.CultureInfo.InvariantCulture), 3).ToString(System.Globalization.CultureInfo.InvariantCulture));
    }

    /// <summary>A patrol marker as the map author places one in the scene.</summary>
    static MapDataPatrolObject PatrolMarker(PatrolStatus status)
    {
        // Callers drop the result, because the marker only has to be in the scene when Save runs.
        var marker = new GameObject("Patrol").AddComponent<MapDataPatrolObject>();
        marker.SetData(status);
        return marker;
    }

    [Fact]
    public void J18_SavingTheSceneOfAWorldBuiltFromItsMapWritesTheSameMapBack()
    {
        StartAtSavedIsland();
        // Points the data path at the test folder's Assets, so Save writes where SavedMap reads.
        EngineLoop.SetDataPath(Path.Combine(DataFolder, "Assets"));
        var maker = GameManager.Instance.worldMaker;
        // Patrols are ships at sea; in the map scene they are the author's markers.
        foreach (var patrol in maker.GetWorldData(1, 1).patrolStatusList) PatrolMarker(patrol);
        Do("tap WorldManager.AllActive true");
        Assert.Equal("", Do("tap WorldMaker.Save"));

        var saved = SavedMap("Cube_1_1.json");
        var map = maker.GetWorldData(1, 1);
        // The live kraken turns to face the fleet: the file keeps the way it faces now.
        var boss = saved.bossStatusList.Single();
        // The saved rotation must be within 2 degrees of the live kraken's. It is then replaced by
        // the map's own, so the rest of the JSON can be compared whole.
        Assert.True(Quaternion.Angle(UnityEngine.Object.FindObjectOfType<Kraken>().transform.rotation, boss.rotation) < 2f);
        boss.rotation = map.bossStatusList.Single().rotation;
        // Both sides go through Rounded, so float differences beyond three places do not fail the
        // comparison.
        Assert.Equal(Rounded(JsonUtility.ToJson(map)), Rounded(JsonUtility.ToJson(saved)));
        Assert.Equal(4, saved.islandStatuslist.Count);
        // The single patrol keeps the key the map gave it, ending in index 0.
        Assert.Equal("Patrol_1_1_0", saved.patrolStatusList.Single().patrolKey);
    }

    [Fact]
    public void J18_KeysMadeForNewPatrolsAndBossesNeverRepeatAKeptOne()
    {
        StartAtSavedIsland();
        EngineLoop.SetDataPath(Path.Combine(DataFolder, "Assets"));
        // The map's patrol 0 was removed; patrol 1 keeps its key. Two patrols and two bosses are new.
        PatrolMarker(new PatrolStatus { patrolKey = "Patrol_1_1_1" });
        PatrolMarker(new PatrolStatus());
        PatrolMarker(new PatrolStatus());
        // Two bosses with blank statuses join the map's own Boss_1_1_0, so three distinct boss
        // keys are expected.
        for (int i = 0; i < 2; i++) new GameObject("Boss").AddComponent<Boss>().status = new BossStatus();
        Do("tap WorldMaker.Save");

        var saved = SavedMap("Cube_1_1.json");
        var patrols = saved.patrolStatusList.Select(p => p.patrolKey).ToList();
        var bosses = saved.bossStatusList.Select(b => b.bossKey).ToList();
        // Three markers give three distinct patrol keys: the kept Patrol_1_1_1 and two new keys
        // that must not reuse it.
        Assert.Equal(3, patrols.Distinct().Count());
        Assert.Contains("Patrol_1_1_1", patrols);
        Assert.All(patrols, k => Assert.StartsWith("Patrol_1_1_", k));
        Assert.Equal(3, bosses.Distinct().Count());
        Assert.Contains("Boss_1_1_0", bosses);
        Assert.All(bosses, k => Assert.StartsWith("Boss_1_1_", k));
        // The next load of the world reads what was saved.
        Assert.Equal(patrols, GameManager.Instance.worldMaker.GetWorldData(1, 1).patrolStatusList.Select(p => p.patrolKey));
    }

    [Fact]
    public void J18_ASceneWithNoIslandWritesNoFile()
    {
        StartAtSavedIsland();
        EngineLoop.SetDataPath(Path.Combine(DataFolder, "Assets"));
        // With the world cleared there is no island, and Save must leave no file where SavedMap
        // looks.
        Do("tap WorldManager.ClearWorld");
        Do("tap WorldMaker.Save");
        Assert.Null(SavedMap("Cube_1_1.json"));
    }

    [Fact]
    public void J19_AfterThreeMinutesOfClearSkyRainComesInItsColoursWithThunderThenClearsToTheMapsColours()
    {
        StartAtSavedIsland(d => { });
        var weather = GameManager.Instance.weatherManager;
        var camera = Camera.main;
        var light = Field<Light>(weather, "directionalLight");
        var rain = Field<ParticleSystem>(weather, "rainFallParticle");
        var rainSound = Field<AudioSource>(weather, "audioSource");
        var rumble = Field<AudioSource>(weather, "effectAudioSource");
        var flash = Field<UnityEngine.UI.Image>(UI_Manager.Instance, "thunderImage");
        var wet = weather.weatherList.Single(w => w.weatherType == EWeatherType.RAIN);
        var map = GameManager.Instance.worldManager.selectedWorldData;
        // Before any weather, the camera uses the world map's own colour and the thunder flash
        // image is hidden.
        Near(map.cameraColor, camera.backgroundColor);
        Assert.False(flash.gameObject.activeSelf);

        // Clear sky lasts three minutes, so rain must begin between 180 s and 200.1 s of game
        // time.
        Assert.True(EngineLoop.RunUntil(() => rain.isPlaying, 200));
        float rainFrom = Time.time;
        Assert.InRange(rainFrom, 180f, 200.1f);
        // The camera and light have finished fading to the rain colours within 1.1 s, and the rain
        // sound is playing.
        Do("wait 1.1");
        Near(wet.cameraColor, camera.backgroundColor);
        Near(wet.lightColor, light.color);
        Assert.True(rainSound.isPlaying);

        // The flash comes about 10 s into the rain with the light intensity at 60, and the rumble
        // sound plays once within the next 1.6 s.
        Assert.True(EngineLoop.RunUntil(() => flash.gameObject.activeSelf, 10));
        Assert.InRange(Time.time - rainFrom, 9.9f, 10.2f);
        Assert.Equal(60, light.intensity);
        Assert.True(EngineLoop.RunUntil(() => rumble.oneShotCount == 1, 1.6f));

        // Rain lasts between 30 s and 60 s. Then, within 1.1 s, the colours are back to the map's
        // and the rain sound has stopped.
        Assert.True(EngineLoop.RunUntil(() => !rain.isPlaying, 50));
        Assert.InRange(Time.time - rainFrom, 29.9f, 60.1f);
        Do("wait 1.1");
        Near(map.cameraColor, camera.backgroundColor);
        Near(map.lightColor, light.color);
        Assert.False(rainSound.isPlaying);
    }

    [Fact]
    public void J19_KeysTAndYForceRainAndClearSkyInTheColoursOfTheWorldsOwnMap()
    {
        // Starting in world 2, clearing must restore world 2's own map colours.
        StartAtSavedIsland(d => { d.selectedWorldNum = 2; d.selectedIslandId = -1; });
        var weather = GameManager.Instance.weatherManager;
        var camera = Camera.main;
        var rain = Field<ParticleSystem>(weather, "rainFallParticle");
        var wet = weather.weatherList.Single(w => w.weatherType == EWeatherType.RAIN);
        var map = GameManager.Instance.worldManager.selectedWorldData;
        Assert.Equal(2, map.worldNum);
        Near(map.cameraColor, camera.backgroundColor);

        // Key T forces rain and key Y forces clear sky; each colour change is waited out for 1.1
        // s.
        Do("key T");
        Do("wait 1.1");
        Near(wet.cameraColor, camera.backgroundColor);
        Assert.True(rain.isPlaying);
        Do("key Y");
        Do("wait 1.1");
        Near(map.cameraColor, camera.backgroundColor);
        Near(map.lightColor, Field<Light>(weather, "directionalLight").color);
        Assert.False(rain.isPlaying);

        // Both keys within a second: the two colour changes overlap, the later one ends last.
        Do("key T");
        Do("wait 0.3");
        Do("key Y");
        Do("wait 1.5");
        Near(map.cameraColor, camera.backgroundColor);
    }

    [Fact]
    public void J19_ADrifterComesInFromTwoHundredUnitsOnItsTimerAndReturnsWhenFarBehind()
    {
        StartAtSea(d => { });
        var manager = EnvironmentManager.Instance;
        // The green list holds a single drifter, hidden at the start, which must appear within 61
        // s at sea.
        var drifter = Field<System.Collections.Generic.List<EnvironmentObject>>(manager, "typeGreenList").Single();
        Assert.False(drifter.gameObject.activeSelf);
        Assert.True(EngineLoop.RunUntil(() => drifter.gameObject.activeSelf, 61));
        // Measured flat, the drifter starts 195 to 205 units from the ship, pointed 3 to 15
        // degrees away from a straight line to it, with no parent while it is out.
        Vector3 toShip = GameManager.Instance.playerShip.transform.position - drifter.transform.position;
        toShip.y = 0;
        Assert.InRange(toShip.magnitude, 195f, 205f);
        Assert.InRange(Vector3.Angle(drifter.transform.forward, toShip), 2.9f, 15.1f);
        Assert.Null(drifter.transform.parent);

        // Once far behind, the drifter is hidden again and put back under the manager within 200
        // s.
        Assert.True(EngineLoop.RunUntil(() => !drifter.gameObject.activeSelf, 200));
        Assert.Same(manager.transform, drifter.transform.parent);
    }

    [Fact]
    public void J19_NoDrifterComesWhileTheFleetIsDocked()
    {
        StartAtSavedIsland(d => { });
        // The fleet stays docked for 200 s, longer than the 61 s the drifter needed at sea, and no
        // list's drifter comes out.
        Do("wait 200");
        foreach (var list in new[] { "typeBlueList", "typeRedList", "typeGreenList" })
            Assert.False(Field<System.Collections.Generic.List<EnvironmentObject>>(EnvironmentManager.Instance, list).Single().gameObject.activeSelf);
    }

    [Fact]
    public void J20_SailingIntoTheThicketSlowsTheFleetAndTakesOnePercentOfMaxHpEverySecond()
    {
        StartAtSea(d => { });
        var ship = GameManager.Instance.playerShip;
        var shake = Field<Transform>(CameraShakeManager.Instance, "cameraLocalTrans");
        // The drag direction (0.886, 0.464) has length 1, since 0.785 plus 0.215 is 1, and it must
        // bring the fleet into the thicket within 60 s.
        Do("drag TouchPanel 0.886 0.464");
        Assert.True(EngineLoop.RunUntil(() => Do("screen").Contains("PassiveSkill/bushs/Label: Thicket! The fleet is slowed."), 60));
        Do("drag TouchPanel 0 0");
        // With the pad released, the camera starts shaking within 1.1 s and the ship is held at or
        // below 1.5 units per second.
        Assert.True(EngineLoop.RunUntil(() => shake.localPosition != Vector3.zero, 1.1f));
        Assert.InRange(ship.rigidbody.velocity.magnitude, 0f, 1.5f);
        int hp = ship.myHealth.HP;
        Do("wait 3");
        // The tick is HP_MAX / 100 in integer division, taken once a second: with HP_MAX 1250 the
        // tick is 12, and three seconds cost 36.
        Assert.Equal(hp - 3 * (ship.myHealth.HP_MAX / 100), ship.myHealth.HP);
        Assert.Contains("Thicket! The fleet is slowed.", Do("screen"));
    }

    /// <summary>Puts the fleet's flagship in a hazard and gives back the HP it lost there in 3.3 s.</summary>
    int LossIn(float x, float z)
    {
        var ship = GameManager.Instance.playerShip;
        // The ship is moved straight into place at y = -2, and 3.3 s lets three one-second ticks
        // land.
        ship.transform.position = new Vector3(x, -2, z);
        int hp = ship.myHealth.HP;
        Do("wait 3.3");
        return hp - ship.myHealth.HP;
    }

    static MySailorInventory AvoidSailor(int level)
    {
        // isHave follows the level, so level 0 means the sailor is not owned. The entry is
        // returned so that a caller can change it again, as the sale test does.
        var sailor = MyInventoryDataManager.Instance.GetMySailorData(ESailor.skill_avoidEnvironment);
        sailor.isHave = level > 0;
        sailor.level = level;
        return sailor;
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    [InlineData(2)]
    [InlineData(3)]
    public void J20_TheAvoidSailorsLevelCancelsFogFromOneWrecksFromTwoAndThicketsFromThree(int level)
    {
        StartAtSea(d => { });
        AvoidSailor(level);
        // Each hazard below costs three ticks, unless the sailor's level cancels it.
        int tick = GameManager.Instance.playerShip.myHealth.HP_MAX / 100;

        // The thicket at (160, 130) is cancelled from level 3, and the wrecks at (-210, -40) from
        // level 2. At level 2, for example, the thicket costs 3 ticks and the wrecks cost none.
        Assert.Equal(level >= 3 ? 0 : 3 * tick, LossIn(160, 130));
        Assert.Contains(level >= 3 ? "Thicket: your crew steers clear." : "Thicket! The fleet is slowed.", Do("screen"));
        Assert.Equal(level >= 2 ? 0 : 3 * tick, LossIn(-210, -40));
        Assert.Contains(level >= 2 ? "Wrecks: your crew steers clear." : "Wrecks! The fleet is slowed.", Do("screen"));
        // Moving from the thicket into the wrecks removes the thicket's sign from the screen.
        Assert.DoesNotContain("Thicket", Do("screen"));
        // The fog at (520, 420) never costs HP. The level only changes its sign, and the smoke
        // overlay shows at every level.
        Assert.Equal(0, LossIn(520, 420));
        Assert.Contains(level >= 1 ? "Fog: your crew sees through it." : "Fog! You cannot see far.", Do("screen"));
        Assert.True(UI_Manager.Instance.smokeObj.gameObject.activeSelf);
    }

    [Theory]
    [InlineData(160, 130, "Thicket! The fleet is slowed.")]
    [InlineData(-210, -40, "Wrecks! The fleet is slowed.")]
    public void J20_AHazardMetWithTheAvoidSailorHurtsAgainOnceTheSailorIsSold(float x, float z, string sign)
    {
        StartAtSea(d => { });
        var sailor = AvoidSailor(3);
        Assert.Equal(0, LossIn(x, z));
        // A move to open water at (0, -150) leaves the hazard before the sale, and the HP lost
        // there is ignored.
        LossIn(0, -150);
        // As UI_CrewPopup.Sell leaves a sold crew.
        sailor.isHave = false;
        sailor.level = 0;
        // With the sailor gone, the same spot costs the full three ticks again.
        Assert.Equal(3 * (GameManager.Instance.playerShip.myHealth.HP_MAX / 100), LossIn(x, z));
        Assert.Contains(sign, Do("screen"));
    }

    [Fact]
    public void J20_TornadoesAndTheGhostHandComeOnTheirTimersAtSeaButNotWhileDocked()
    {
        // Both event timers are preset so that both events fire within a few seconds of sailing
        // out.
        StartAtSavedIsland(d => { d.tornadoEventTotalTime = 290; d.ghostEventTotalTime = 1590; });
        Do("wait 30");
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<Tornado>());
        Assert.Null(UnityEngine.Object.FindObjectOfType<GhostStatue>());
        // After 30 s docked, neither timer has moved by more than 0.05, and neither event has
        // appeared.
        Assert.InRange(PlayerInfo.Instance.myData.tornadoEventTotalTime, 290f, 290.05f);
        Assert.InRange(PlayerInfo.Instance.myData.ghostEventTotalTime, 1590f, 1590.05f);

        Do("tap UI_MainGame.OutIsLand");
        Do("wait 8");
        var ship = GameManager.Instance.playerShip.transform;
        Assert.True(EngineLoop.RunUntil(() => UnityEngine.Object.FindObjectsOfType<Tornado>().Length > 0, 3));
        var tornadoes = UnityEngine.Object.FindObjectsOfType<Tornado>();
        // Three to seven tornadoes spawn 19 to 81 units from the ship, measured flat and within 51
        // degrees of its bow, and the tornado timer restarts near 0.
        Assert.InRange(tornadoes.Length, 3, 7);
        foreach (var t in tornadoes)
        {
            Vector3 to = t.transform.position - ship.position;
            to.y = 0;
            Assert.InRange(to.magnitude, 19f, 81f);
            Assert.InRange(Vector3.Angle(ship.forward, to), 0f, 51f);
        }
        Assert.InRange(PlayerInfo.Instance.myData.tornadoEventTotalTime, 0f, 1f);

        var sfx = GameObject.Find("_AudioMananger").GetComponentsInChildren<AudioSource>();
        // The ghost event plays ghost_spawn on an audio manager source within 1 s and restarts its
        // timer. A statue follows within 2.1 s, and four ghost ships are present a second later.
        Assert.True(EngineLoop.RunUntil(() => sfx.Any(s => s.lastOneShot == "ghost_spawn"), 1));
        Assert.InRange(PlayerInfo.Instance.myData.ghostEventTotalTime, 0f, 1f);
        Assert.True(EngineLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<GhostStatue>() != null, 2.1f));
        Do("wait 1");
        Assert.Equal(4, UnityEngine.Object.FindObjectsOfType<ShipBase>().Count(s => s.baseData != null && s.baseData.id == EShipType.Ghost));

        Boot();
        // After a reboot both timers are still near zero, so their restarts were saved.
        Assert.InRange(PlayerInfo.Instance.myData.tornadoEventTotalTime, 0f, 2f);
        Assert.InRange(PlayerInfo.Instance.myData.ghostEventTotalTime, 0f, 2f);
    }

    [Fact]
    public void J20_AGhostStatueThatStartsWhileDockedGoesWithoutRaisingGhostShips()
    {
        // No shipped map puts a statue beside a dock, so the scene's own statue prefab is placed there.
        StartAtSavedIsland();
        Assert.True(Game.IsInIsland);
        // The manager's ghostHandSrc prefab is placed at (0, 0, 30) with the fleet docked. Within
        // 1 s the statue is gone and no ghost ship exists.
        UnityEngine.Object.Instantiate(Field<GameObject>(EnemySpawnManager.Instance, "ghostHandSrc"), new Vector3(0, 0, 30), Quaternion.identity);
        Do("wait 1");
        Assert.Null(UnityEngine.Object.FindObjectOfType<GhostStatue>());
        Assert.Equal(0, UnityEngine.Object.FindObjectsOfType<ShipBase>().Count(s => s.baseData != null && s.baseData.id == EShipType.Ghost));
    }
}
