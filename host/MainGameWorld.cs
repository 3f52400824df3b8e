// MainGame setup, part: World — islands and their docks, rocks, gates and walls, the bosses and the
// environment objects (prefabs, built once per boot), and the scene's world managers: WorldMaker,
// WorldManager (it builds a world from Resources/MapData/Cube_<c>_<w>.json and streams it in a 15 x 15
// grid), WeatherManager, EnvironmentManager and the Island/Boss/EnvironmentDataManager tables.
using System.Collections.Generic;
using UnityEngine;
using static SceneKit;
using static WorldKit;

public static partial class Scenes
{
    /// <summary>The world prefabs, by EIsland / ERock / EBoss / EEnvironment number.</summary>
    static GameObject[] islandSrcs, rockSrcs, bossSrcs, environmentSrcs;
    static GameObject gateSrc, wallSrc;

    // Island body radius by EIsland; the dock sits 10 units off the shore. Rock radius by ERock.
    static readonly float[] islandRadius = { 20, 30, 25, 35, 30, 40, 35 };
    static readonly float[] rockRadius = { 6, 8, 10, 12 };

    static void WorldPrefabs()
    {
        // The dock of a cleared island: a trigger the player ship sails into (Docking.OnTriggerEnter).
        var dock = Prefab("Docking");
        Sphere(dock, 15, true);
        Model(dock);
        dock.AddComponent<Docking>().bubbleParticle = Particles(dock, "Bubble");
        EngineLoop.RegisterPrefab("Prefabs/Docking", dock);

        // Islands: body on the Island layer (spawns ray-cast against it) and two berths; DockingPos0
        // faces the island from the south, DockingPos1 from the north. Island_BLANK has no berth.
        islandSrcs = new GameObject[islandRadius.Length];
        for (int i = 0; i < islandSrcs.Length; i++)
        {
            var p = Prefab(((EIsland)i).ToString(), IslandLayer);
            Sphere(p, islandRadius[i], false);
            Model(p);
            if (i != (int)EIsland.Island_BLANK)
                for (int d = 0; d < 2; d++)
                    At(Child(p, "DockingPos" + d), 0, 0, (islandRadius[i] + 10) * (d == 0 ? -1 : 1), d * 180).AddComponent<DockingPos>();
            p.AddComponent<Island>();
            islandSrcs[i] = p;
        }

        // Rocks keep their own type (Rock.SetStatus does not copy it from the map).
        rockSrcs = new GameObject[rockRadius.Length];
        for (int i = 0; i < rockSrcs.Length; i++)
        {
            var p = Prefab(((ERock)i).ToString(), IslandLayer);
            Sphere(p, rockRadius[i], false);
            Model(p);
            p.AddComponent<Rock>().myStatus = new RockStatus { rockType = (ERock)i };
            rockSrcs[i] = p;
        }

        // A gate: two doors that swing open, the door trigger (on only when open), its opened effects.
        gateSrc = Prefab("Gate");
        Model(gateSrc, "Frame");
        var gate = gateSrc.AddComponent<Gate>();
        Set(gate, "leftDoor", At(Child(gateSrc, "LeftDoor"), -8, 0, 0).transform);
        Set(gate, "rightDoor", At(Child(gateSrc, "RightDoor"), 8, 0, 0).transform);
        Model(gateSrc.transform.Find("LeftDoor").gameObject);
        Model(gateSrc.transform.Find("RightDoor").gameObject);
        gate.doorCollider = Box(gateSrc, new Vector3(30, 20, 24), true);
        Set(gate, "openedObjects", new[] { Child(gateSrc, "OpenedEffect", false) });
        wallSrc = Prefab("Wall");
        Set(wallSrc.AddComponent<Wall>(), "modelTransform", Model(wallSrc));

        environmentSrcs = EnvironmentPrefabs();
        bossSrcs = new[] { WorldBosses.Kraken(), WorldBosses.Tree(), WorldBosses.Turtle(), WorldBosses.Shark(),
            WorldBosses.Siren(environmentSrcs[(int)EEnvironment.Tornado]), WorldBosses.IslandBoss() };
    }

    /// <summary>Bush, Sunken, Fog, Tornado, Flyingfish, GhostStatue: each with MapEnvironmentObject (map placement).</summary>
    static GameObject[] EnvironmentPrefabs()
    {
        var list = new GameObject[6];
        var bush = list[0] = Prefab("Bush");
        Sphere(bush, 15, true);
        bush.AddComponent<Bush>();
        var sunken = list[1] = Prefab("Sunken");
        Sphere(sunken, 12, true);
        sunken.AddComponent<Sunken>();
        var fog = list[2] = Prefab("Fog");
        Sphere(fog, 40, true);
        fog.AddComponent<Fog>();
        var tornado = list[3] = Prefab("Tornado");
        Sphere(tornado, 6, true);
        Set(tornado.AddComponent<Tornado>(), "myParticles", new[] { Particles(tornado, "Funnel"), Particles(tornado, "Spray") });
        var fish = list[4] = Prefab("Flyingfish");
        Anim(fish, 1f, "Jump", "");
        fish.AddComponent<Flyingfish>();

        // The ghost statue (also the ghost hand of EnemySpawnManager's event): a shootable body that
        // raises four ghost ships.
        var statue = list[5] = Prefab("GhostStatue", EnemyLayer);
        Sphere(statue, 6, false);
        statue.AddComponent<Health>();
        var hand = Child(statue, "Hand");
        var heart = Child(hand, "Heart");
        heart.AddComponent<Animator>();
        var ghost = statue.AddComponent<GhostStatue>();
        Set(ghost, "ghostEnemySrc", GhostShipModel);
        Set(ghost, "handTrans", hand.transform);
        Set(ghost, "heartTrans", heart.transform);
        Set(ghost, "heartExplosionPS", Particles(statue, "HeartExplosion"));
        Set(ghost, "heartIdlePs", Particles(heart, "HeartIdle"));

        foreach (var p in list)
        {
            Model(p);
            p.AddComponent<MapEnvironmentObject>();
        }
        return list;
    }

    static void MainGameWorld(MainGameRefs r)
    {
        var maker = Root("WorldMaker").AddComponent<WorldMaker>();
        // Its inspector holds the map last authored with it (world 1): what Save writes besides the scene.
        Data(maker, "Host/WorldMaker");

        var world = Root("WorldManager").AddComponent<WorldManager>();
        Set(world, "gateSrc", gateSrc);
        Set(world, "wallSrc", wallSrc);
        Set(world, "mainCamera", r.mainCamera);
        Set(world, "directionalLight", r.directionalLight);
        string[] bossFields = { "krakenSrc", "treeSrc", "turtleSrc", "sharkSrc", "sirenSrc" };
        for (int i = 0; i < bossFields.Length; i++) Set(world, bossFields[i], bossSrcs[i]);

        // Weather: clear (NORMAL, the map's colours) and rain, whose events start and stop the rain.
        var weatherObj = Root("WeatherManager");
        var weather = weatherObj.AddComponent<WeatherManager>();
        Data(weather, "Host/WeatherManager");
        Set(weather, "mainCamera", r.mainCamera);
        Set(weather, "directionalLight", r.directionalLight);
        Set(weather, "audioSource", Child<AudioSource>(weatherObj, "RainSound"));
        Set(weather, "effectAudioSource", Child<AudioSource>(weatherObj, "ThunderSound"));
        Set(weather, "rainFallParticle", Particles(weatherObj, "RainFall", false));
        Fill(weather);
        foreach (var w in weather.weatherList)
            if (w.weatherType == EWeatherType.RAIN)
            {
                w.startCallBack.AddListener(weather.RainStart);
                w.endCallBack.AddListener(weather.RainOver);
            }

        var islands = Root("IslandDataManager").AddComponent<IslandDataManager>();
        Data(islands, "Host/IslandDataManager");
        foreach (var d in (List<IslandData>)Get(islands, "islandDataList"))
        {
            d.source = islandSrcs[(int)d.id];
            d.minimapIcon = new Sprite { name = "Minimap_" + d.id };
        }
        foreach (var d in (List<RockData>)Get(islands, "rockDataList"))
        {
            d.source = rockSrcs[(int)d.id];
            d.minimapIcon = new Sprite { name = "Minimap_" + d.id };
        }

        var bosses = Root("BossDataManager").AddComponent<BossDataManager>();
        Data(bosses, "Host/BossDataManager");
        foreach (var d in bosses.bossDataList)
        {
            d.bossSrc = bossSrcs[(int)d.id];
            d.bossIcon = new Sprite { name = "BossIcon_" + d.id };
        }

        var environments = Root("EnvironmentDataManager").AddComponent<EnvironmentDataManager>();
        Data(environments, "Host/EnvironmentDataManager");
        foreach (var d in environments.environmentList) d.environmentSrc = environmentSrcs[(int)d.id];

        // Roaming scenery: one kind per colour list, parked (inactive) under the manager until sent.
        var envObj = Root("EnvironmentManager");
        envObj.AddComponent<HostFollowPlayer>();
        var envManager = envObj.AddComponent<EnvironmentManager>();
        string[] lists = { "typeBlueList", "typeRedList", "typeGreenList" }, kinds = { "Whale", "Jellyfish", "Driftwood" };
        for (int i = 0; i < lists.Length; i++)
        {
            var drifter = Child(envObj, kinds[i], false);
            Model(drifter);
            Set(envManager, lists[i], new List<EnvironmentObject> { drifter.AddComponent<EnvironmentObject>() });
        }
        Set(envManager, "tornadoSrc", environmentSrcs[(int)EEnvironment.Tornado]);

        // The sea surface at the ships' height, on the Water layer for the double tap's ray only.
        var sea = Root("Sea");
        sea.layer = LayerMask.NameToLayer("Water");
        var seaBox = sea.AddComponent<BoxCollider>();
        seaBox.center = new Vector3(0, -2.5f, 0);
        seaBox.size = new Vector3(10000, 1, 10000);
        for (int layer = 0; layer < 32; layer++) Physics.IgnoreLayerCollision(sea.layer, layer);

        r.worldMaker = maker;
        r.worldManager = world;
        r.weatherManager = weather;
        if (r.gameManager != null)
        {
            r.gameManager.worldMaker = maker;
            r.gameManager.worldManager = world;
            r.gameManager.weatherManager = weather;
        }
        if (r.enemySpawnManager != null)
            Set(r.enemySpawnManager, "ghostHandSrc", environmentSrcs[(int)EEnvironment.GhostStatue]);
    }
}
