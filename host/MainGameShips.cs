// MainGame setup, part: Managers — the prefabs of the ship side, built once per boot before the boot
// scene loads: the player, escort and enemy hulls, one model per tier and ship kind with its weapon
// (Resources/Host/ShipModels.json says which), projectiles and the pool templates, loot boxes, birds,
// the formation slot and line, the HP bar and fishing icon, and the skill effects.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

public static partial class Scenes
{
    /// <summary>
    /// Prefab templates that ShipPrefabs fills and MainGameManagers hands to the scene's managers
    /// and spawners (the generator's player, enemy and escort hulls, the boxes, the line, the HP
    /// bars, the fishing icon and the ghost smoke); they stay null until ShipPrefabs has run.
    /// </summary>
    static GameObject playerShipSrc, enemyShipSrc, subShipSrc, spawnParticleSrc, rootBoxSrc, rewardBoxSrc,
        healParticleSrc, lineSrc, hpBarBigSrc, hpBarSmallSrc, fishIconSrc, ghostParticleSrc;
    /// <summary>Hull of the ghost ships a GhostStatue raises (its ghostEnemySrc; the world part wires it).</summary>
    public static GameObject GhostShipModel;
    /// <summary>
    /// Templates keyed by the names ShipPrefabs gives them; ObjectPools looks each pool entry's
    /// template up here, so a template name in Host/ObjectPoolManager that ShipPrefabs never set
    /// throws KeyNotFoundException, and ShipPrefabs must run first.
    /// </summary>
    static readonly Dictionary<string, GameObject> poolTemplates = new Dictionary<string, GameObject>();
    /// <summary>Model prefabs by "ShipDataManager list name/tier".</summary>
    static readonly Dictionary<string, GameObject> shipModels = new Dictionary<string, GameObject>();
    /// <summary>
    /// The ShipDataManager list names from Host/ShipModels, in file order; MainGameManagers walks
    /// them and looks each entry up in shipModels as "list/id", so both sides must read the same
    /// ShipDataManager data.
    /// </summary>
    static readonly List<string> modelLists = new List<string>();

    /// <summary>
    /// Layer numbers shared by LayerMatrix, Hull and the prefab builders below: each side's ships
    /// sit on 8 or 9, and each side's shots and target finders sit on 10 or 11.
    /// </summary>
    const int PlayerLayer = 8, EnemyLayer = 9, PlayerShot = 10, EnemyShot = 11, EagleLayer = 16, CrateLayer = 17;
    /// <summary>
    /// FinderRadius is the reach of every ship's target finder trigger; HullRadius sizes the hull
    /// capsule, sets the cannon groups' distance from the centre and the suicide bomb's fuse.
    /// </summary>
    const float FinderRadius = 45f, HullRadius = 3f;

    /// <summary>
    /// Shapes for Data to fill from the JSON files: a model kind names a ShipDataManager list, the
    /// weapon that picks ShipModel's case, the yaw of each cannon mount, the cannons' horizontal
    /// limit and a cool time for Guide, Repair and Fishing.
    /// </summary>
    [Serializable] class ModelKinds { public List<ModelKind> kinds = new List<ModelKind>(); }
    [Serializable] class ModelKind { public string list; public string weapon; public float[] mounts = new float[0]; public float limit; public float coolTime; }
    [Serializable] class PoolTable { public List<PoolEntry> pools = new List<PoolEntry>(); }
    /// <summary>
    /// A pool entry without a size in the JSON keeps 10 slots.
    /// </summary>
    [Serializable] class PoolEntry { public string name; public string template; public int size = 10; public bool autoResize; }
    [Serializable] class LineTable { public List<Vector3> points = new List<Vector3>(); }

    static void ShipPrefabs()
    {
        // The collision matrix is set first and applies to every physics object built after it.
        LayerMatrix();
        // Clearing lets a later boot rebuild everything; without it modelLists would list each
        // kind twice and MainGameManagers would wire every model a second time.
        poolTemplates.Clear();
        shipModels.Clear();
        modelLists.Clear();

        // One model per ShipDataManager list entry (tier), its cannons as many as the entry's cannonCount.
        var kinds = new ModelKinds();
        Data(kinds, "Host/ShipModels");
        // A separate ShipDataManager, loaded from the same JSON as the scene's one, only supplies
        // the tiers; e.g. a list entry with id 3 gives the key "list/3" and a model named
        // "list_L3".
        var table = Asset("ShipDataTable").AddComponent<ShipDataManager>();
        Data(table, "Host/ShipDataManager");
        foreach (var kind in kinds.kinds)
        {
            modelLists.Add(kind.list);
            foreach (object entry in (System.Collections.IList)Get(table, kind.list))
            {
                // The id goes through Convert.ToInt32, which accepts other numeric types, while
                // cannonCount is unboxed with a cast and must be stored as an int, or the cast
                // throws.
                int tier = Convert.ToInt32(Get(entry, "id"));
                shipModels[kind.list + "/" + tier] = ShipModel(kind.list + "_L" + tier, kind, (int)Get(entry, "cannonCount"));
            }
        }
        // Ghost ships get two broadside cannon groups (yaw -90 and 90) of two barrels each,
        // turning at most 45 degrees; their list name stays null since they are not in modelLists.
        GhostShipModel = ShipModel("GhostShip", new ModelKind { weapon = "Cannon", mounts = new[] { -90f, 90f }, limit = 45 }, 2);

        // Only the player's hull is tagged Player.
        playerShipSrc = Hull("PlayerShip", PlayerLayer, true);
        playerShipSrc.AddComponent<AudioSource>().playOnAwake = false;
        var controller = playerShipSrc.AddComponent<ShipController>();
        Set(controller, "autoDriveArrowTrans", Child<SpriteRenderer>(playerShipSrc, "AutoDrive Arrow").transform);
        Set(controller, "destinationArrowTrans", Child<SpriteRenderer>(playerShipSrc, "Destination Arrow").transform);
        var birdPivot = Child<BirdPivot>(playerShipSrc, "BirdPivot");
        Set(birdPivot, "myParent", playerShipSrc.transform);
        Set(controller, "birdPivotTrans", birdPivot.gameObject.transform);   // BirdPivot hides .transform until Awake
        // The backdrop is built as a child of the player ship, so it moves with it.
        Set(controller, "formationbackObj", FormationBack(playerShipSrc));
        // Auto runs after the explicit Sets because it only fills fields that are still null; run
        // earlier, it would add spare children for fields set just above.
        Auto(controller);

        enemyShipSrc = Hull("EnemyShip", EnemyLayer, false);
        enemyShipSrc.AddComponent<ShipEnemyController>();
        // Escorts share the player's layer, so Hull puts their target finder on the player's shot
        // layer too.
        subShipSrc = Hull("SubShip", PlayerLayer, false);
        subShipSrc.AddComponent<ShipSubController>();

        // These one-off effects get AutoDestroy with the given lifetime in seconds.
        spawnParticleSrc = EffectAsset("SpawnParticle", 2f, true);
        healParticleSrc = EffectAsset("HealParticle", 1.5f, true);
        ghostParticleSrc = EffectAsset("GhostSmoke", 3f, true);
        rootBoxSrc = RootBoxPrefab();
        rewardBoxSrc = RewardBoxPrefab();

        // The formation line: ship-local slot offsets (ShipLineList.lineList).
        var line = new LineTable();
        // Each point from Host/ShipLineManager becomes a child "Pos<i>" at that local offset, and
        // the order of the points is the order of lineList.
        Data(line, "Host/ShipLineManager");
        lineSrc = Asset("LineType_01");
        var slots = lineSrc.AddComponent<ShipLineList>();
        slots.lineList = new List<Transform>();
        for (int i = 0; i < line.points.Count; i++)
        {
            var point = Child(lineSrc, "Pos" + i).transform;
            point.localPosition = line.points[i];
            slots.lineList.Add(point);
        }

        // A formation slot: picked by a ray on the Formation layer (UI_Formation).
        var formation = Asset("Formation", LayerMask.NameToLayer("Formation"));
        // The slot is a 4-unit trigger sphere, found by rays rather than by contact.
        var sphere = formation.AddComponent<SphereCollider>();
        sphere.isTrigger = true;
        sphere.radius = 4f;
        // The three markers start switched off, shown as the slot is highlighted or selected.
        var pos = formation.AddComponent<FormationPos>();
        Set(pos, "obj", Child(formation, "Highlight", false));
        Set(pos, "selectObj", Child(formation, "Select", false));
        Set(pos, "justSelectObj", Child(formation, "JustSelect", false));
        Auto(pos);
        EngineLoop.RegisterPrefab("Prefabs/Formation", formation);

        // Birds on the player's BirdPivot.
        var eagle = Asset("Eagle", EagleLayer);
        // The Eagle is on the only layer whose sole partner in LayerMatrix is the crate layer, so
        // its 20-unit range reacts only to RootBox prefabs.
        Child(eagle, "Model");
        var eagleRange = eagle.AddComponent<SphereCollider>();
        eagleRange.isTrigger = true;
        eagleRange.radius = 20f;
        eagle.AddComponent<Eagle>();
        EngineLoop.RegisterPrefab("Prefabs/Eagle", eagle);
        // The parrot has no collider and stays on layer 0.
        var pirrot = Asset("Pirrot");
        Child(pirrot, "Model");
        Set(pirrot.AddComponent<Pirrot>(), "myParticle", Child<ParticleSystem>(pirrot, "HealParticle"));
        EngineLoop.RegisterPrefab("Prefabs/Pirrot", pirrot);
        var chestBird = Asset("ChestBird");
        chestBird.AddComponent<ChestBird>().modelTrans = Child(chestBird, "Model").transform;
        EngineLoop.RegisterPrefab("Prefabs/ChestBird", chestBird);

        EngineLoop.RegisterPrefab("Prefabs/FireRangeCanvas", FireRangePrefab());
        EngineLoop.RegisterPrefab("Prefabs/IslandShipObject", MarkerAsset("IslandShipObject"));
        EngineLoop.RegisterPrefab("Prefabs/GateShipObject", MarkerAsset("GateShipObject"));
        EngineLoop.RegisterPrefab("Prefabs/GoalCircle", MarkerAsset("GoalCircle"));
        EngineLoop.RegisterPrefab("Prefabs/GoalArrow", MarkerAsset("GoalArrow"));
        // A lifetime of 0 with neither AutoDestroy nor AutoInActive leaves this effect until its
        // owner removes it.
        EngineLoop.RegisterPrefab("Prefabs/EliteEnemyParticle", EffectAsset("EliteEnemyParticle", 0f, false));
        SkillPrefabs();

        // The HP bar and fishing icon templates are UI pieces for the screen-space overlay
        // canvases MainGameManagers builds.
        hpBarBigSrc = HpBarPrefab("HpBarBig");
        hpBarSmallSrc = HpBarPrefab("HpBarSmall");
        fishIconSrc = Asset("FishingIcon");
        fishIconSrc.AddComponent<RectTransform>();
        fishIconSrc.AddComponent<CanvasGroup>();
        fishIconSrc.AddComponent<FishingIcon>();
        UIPart<Image>(fishIconSrc, "Icon");

        // Pool templates (ObjectPoolManager's pools are made from these in the boot scene).
        poolTemplates["Projectile"] = ProjectilePrefab<Projectile>("Projectile", 0.5f);
        poolTemplates["KrakenProjectile"] = ProjectilePrefab<Projectile>("KrakenProjectile", 1.5f);
        var missile = ProjectilePrefab<GuideProjectile>("GuideProjectile", 0.6f);
        // The exhaust array is set before Auto, so Auto keeps it instead of adding its own
        // one-element array.
        Set(missile.GetComponent<GuideProjectile>(), "particles", new[] { Child<ParticleSystem>(missile, "Exhaust") });
        Auto(missile.GetComponent<GuideProjectile>());
        poolTemplates["GuideProjectile"] = missile;
        var barrel = ProjectilePrefab<Barrel>("GasBarrel", 1f);
        Set(barrel.GetComponent<Barrel>(), "gasSmokeParticleSrc", GasCloudAsset());
        poolTemplates["GasBarrel"] = barrel;
        var heal = Asset("HealObject");
        var healObject = heal.AddComponent<HealObject>();
        Set(healObject, "myParticle", Child<ParticleSystem>(heal, "Trail"));
        Set(healObject, "particleBuster", Child<ParticleSystem>(heal, "Burst"));
        poolTemplates["HealObject"] = heal;
        // Pooled splashes use AutoInActive for 1.5 seconds: switched off, not destroyed, so the
        // pool can hand them out again.
        foreach (var splash in new[] { "WaterSplash", "HitFireParticle", "GuideExplosion", "SucideBoom" })
            poolTemplates[splash] = EffectAsset(splash, 1.5f, false, true);
    }

    /// <summary>The boot scene's ObjectPoolManager with one EZObjectPool child per pool the scripts ask for by name.</summary>
    static void ObjectPools()
    {
        // One EZObjectPool child per entry of Host/ObjectPoolManager, named by the entry so
        // scripts can ask for it by name, with the template, size and growth rule from that entry.
        var root = Root("ObjectPoolManager");
        var table = new PoolTable();
        Data(table, "Host/ObjectPoolManager");
        foreach (var entry in table.pools)
        {
            var pool = Child<EZObjectPools.EZObjectPool>(root, entry.name);
            pool.Template = poolTemplates[entry.template];
            pool.PoolName = entry.name;
            pool.PoolSize = entry.size;
            pool.AutoResize = entry.autoResize;
        }
        // The manager is added only after every pool child exists.
        root.AddComponent<ObjectPoolManager>();
    }

    /// <summary>
    /// Which layers meet (Unity's collision matrix): shots and target finders of one side meet only
    /// the other side's ships (SucideBomb assumes any collider it meets belongs to a ship); the
    /// repair finder, on the other side's shot layer, so sees its own side. The Eagle's range
    /// meets crates only.
    /// </summary>
    static void LayerMatrix()
    {
        // Shots and finders of both sides ignore all listed layers, shots included, so shots never
        // meet each other, boxes or the Eagle.
        foreach (int shot in new[] { PlayerShot, EnemyShot })
            foreach (int other in new[] { 0, 1, 2, 4, 5, 10, 11, 12, 13, 14, 15, EagleLayer, CrateLayer })
                Physics.IgnoreLayerCollision(shot, other);
        // With its own side removed, a player shot or finder (10) meets the enemy ship layer 9,
        // and an enemy one (11) meets the player layer 8.
        Physics.IgnoreLayerCollision(PlayerShot, PlayerLayer);
        Physics.IgnoreLayerCollision(EnemyShot, EnemyLayer);
        // The formation slots and their backdrop are only for UI_Formation's rays.
        for (int layer = 0; layer < 32; layer++)
        {
            // Layers 14 and 15 ignore every layer, themselves included, so objects on them never
            // collide or trigger.
            Physics.IgnoreLayerCollision(14, layer);
            Physics.IgnoreLayerCollision(15, layer);
            // Layer 17 is skipped only for the Eagle, leaving crates as its one partner.
            if (layer != CrateLayer) Physics.IgnoreLayerCollision(EagleLayer, layer);
        }
    }

    static GameObject Asset(string name, int layer = 0)
    {
        // Every prefab gets a layer; without an argument it is layer 0.
        var p = EngineLoop.NewPrefab(name);
        p.layer = layer;
        return p;
    }

    /// <summary>
    /// A ship hull: body, Health, ShipBase, the "Model" mount its model goes under, a hull collider
    /// on a child (scripts look a collider's ship up in its parents) and the target finder trigger.
    /// </summary>
    static GameObject Hull(string name, int layer, bool player)
    {
        // Both sides build their hulls here; only the layer, the tag and myType differ.
        var ship = Asset(name, layer);
        ship.tag = player ? "Player" : "Untagged";
        // Gravity is off, so the hull does not fall.
        ship.AddComponent<Rigidbody>().useGravity = false;
        ship.AddComponent<Health>();
        var shipBase = ship.AddComponent<ShipBase>();
        Child(ship, "Model");
        // The capsule on a child is 3 units wide and 6 long, sized by HullRadius.
        var body = Child<CapsuleCollider>(ship, "Body");
        body.radius = HullRadius;
        body.height = HullRadius * 2f;
        var finder = Child(ship, "TargetFinder");
        // An enemy hull's finder goes on the enemy shot layer and any other on the player shot
        // layer, so through LayerMatrix it only senses the opposing side's ships.
        finder.layer = layer == EnemyLayer ? EnemyShot : PlayerShot;
        var range = finder.AddComponent<SphereCollider>();
        range.isTrigger = true;
        range.radius = FinderRadius;
        finder.AddComponent<TargetFinder>();
        Set(shipBase, "seaWaveParticle", Child<ParticleSystem>(ship, "SeaWave").gameObject);
        Set(shipBase, "myType", player ? ELayerType.Player : ELayerType.Enemy);
        // Auto after the explicit Sets, for the reason given in ShipPrefabs.
        Auto(shipBase);
        return ship;
    }

    /// <summary>
    /// The formation screen's backdrop, shown in formation mode: a dimming plane on the FormationBack
    /// layer. It has no collider: a box frame around the slots would need rotated boxes, which the
    /// stand-in's physics tests as axis-aligned bounds, and a plane under the fleet would take every
    /// tap before the slots (UI_Formation tests the backdrop first).
    /// </summary>
    static GameObject FormationBack(GameObject ship)
    {
        // The backdrop takes the layer named FormationBack, one of the two that LayerMatrix cuts
        // off from all physics contact.
        var back = Child(ship, "FormationBack", false);
        back.layer = LayerMask.NameToLayer("FormationBack");
        back.AddComponent<MeshRenderer>().sharedMaterials = new[] { new Material { name = "FormationBack" } };
        // Scaled to 200 by 200 so it spans the view around the fleet.
        back.transform.localScale = new Vector3(200, 1, 200);
        return back;
    }

    /// <summary>A ship model: hull mesh, the flag (its renderer's second material is the cloth) and its weapon.</summary>
    static GameObject ShipModel(string name, ModelKind kind, int count)
    {
        var m = Asset(name);
        // Each hull gets its own material named after the model.
        Child<MeshRenderer>(m, "Hull").sharedMaterials = new[] { new Material { name = name } };
        var flagObj = Child(m, "Flag");
        flagObj.transform.localPosition = new Vector3(0, 6, 0);
        var cloth = flagObj.AddComponent<MeshRenderer>();
        // Material slot 0 is the pole and slot 1 the cloth, the order the Flag script is given
        // through its renderer.
        cloth.sharedMaterials = new[] { new Material { name = "FlagPole" }, new Material { name = "FlagCloth" } };
        var flag = flagObj.AddComponent<Flag>();
        Set(flag, "meshRenderer", cloth);
        Auto(flag);
        // A weapon string matching no case leaves a model with only hull and flag.
        switch (kind.weapon)
        {
            case "Cannon":
                // One cannon group per mount yaw; Math.Max gives each group at least one barrel
                // even when the tier's cannonCount is 0.
                foreach (float yaw in kind.mounts) Cannons(m, yaw, kind.limit, Math.Max(count, 1));
                break;
            case "Catapult":
                var catapult = Child(m, "Catapult");
                var lever = Child(catapult, "Lever");
                Set(catapult.AddComponent<Catapult>(), "leverTrans", lever.transform);
                Set(catapult.GetComponent<Catapult>(), "leverBowlTrans", Child(lever, "Bowl").transform);
                break;
            case "Guide":
                var guide = Child(m, "Guide");
                var launcher = Child(guide, "Launcher");
                // A pitch of -15 degrees tilts the launcher's forward axis 15 degrees upward.
                launcher.transform.localRotation = Quaternion.Euler(-15, 0, 0);
                Set(guide.AddComponent<Guide>(), "fireTrans", launcher.transform);
                Set(guide.GetComponent<Guide>(), "coolTime", kind.coolTime);
                break;
            case "Repair":
                Set(Child<Repair>(m, "Repair"), "coolTime", kind.coolTime);
                break;
            case "Fishing":
                Set(Child<Fishing>(m, "Fishing"), "coolTime", kind.coolTime);
                break;
            case "SucideBomb":
                var bomb = Child(m, "Bomb");
                var fuse = bomb.AddComponent<SphereCollider>();
                fuse.isTrigger = true;
                // The fuse reaches 4 units, one past the hull capsule's radius of 3, so it touches
                // a ship's body before the hulls meet.
                fuse.radius = HullRadius + 1f;
                bomb.AddComponent<SucideBomb>();
                break;
            case "Harpoon":
                var harpoon = Child(m, "Harpoon");
                harpoon.AddComponent<LineRenderer>();
                var start = Child(harpoon, "LineStart");
                Set(harpoon.AddComponent<Harpoon>(), "lineStartPos", start.transform);
                Set(harpoon.GetComponent<Harpoon>(), "harpoonTrans", Child(start, "Hook").transform);
                break;
            case "BombSpawner":
                Child<BombSpawner>(m, "BombSpawner");
                break;
        }
        return m;
    }

    /// <summary>A cannon group facing yaw (0 ahead, ±90 the broadsides) with its barrels in a row.</summary>
    static void Cannons(GameObject model, float yaw, float limit, int count)
    {
        // The group name carries the yaw, e.g. "Cannons90", "Cannons-90" or "Cannons0".
        var group = Child(model, "Cannons" + (int)yaw);
        group.transform.localRotation = Quaternion.Euler(0, yaw, 0);
        // The offset (0, 1, 1.8) is turned by the yaw, so at yaw 90 the group sits at (1.8, 1, 0),
        // on the starboard side, and at -90 at (-1.8, 1, 0).
        group.transform.localPosition = Quaternion.Euler(0, yaw, 0) * new Vector3(0, 1, HullRadius * 0.6f);
        var manager = group.AddComponent<CannonManager>();
        Set(manager, "limitAngleH", limit);
        Set(manager, "fireTrans", group.transform);
        for (int i = 0; i < count; i++)
        {
            var barrel = Child(group, "Cannon" + i);
            // Barrels are 1.5 apart and centred on the group: three give x = -1.5, 0 and 1.5; two
            // give -0.75 and 0.75.
            barrel.transform.localPosition = new Vector3((i - (count - 1) * 0.5f) * 1.5f, 0, 0);
            var cannon = barrel.AddComponent<Cannon>();
            // The muzzle sits on the barrel, so the barrel's aim (Cannon.SetAngle) turns the shot.
            var aim = Child(barrel, "Barrel");
            Set(cannon, "modelTrans", aim.transform);
            Set(cannon, "fireTrans", Child(aim, "Muzzle").transform);
        }
    }

    /// <summary>A particle effect; one-off effects remove themselves, pooled ones switch off for reuse.</summary>
    static GameObject EffectAsset(string name, float life, bool destroy, bool pooled = false)
    {
        var p = Asset(name);
        // Looping is off for every effect.
        p.AddComponent<ParticleSystem>().loop = false;
        if (destroy) p.AddComponent<AutoDestroy>().duration = life;
        if (pooled) p.AddComponent<AutoInActive>().duration = life;
        return p;
    }

    static GameObject MarkerAsset(string name)
    {
        var p = Asset(name);
        Child<SpriteRenderer>(p, "Icon");
        return p;
    }

    /// <summary>
    /// Every projectile starts on the player shot layer with a Rigidbody and a trigger sphere;
    /// GuideProjectile and Barrel derive from Projectile, so they share this shape.
    /// </summary>
    static GameObject ProjectilePrefab<T>(string name, float radius) where T : Projectile
    {
        var p = Asset(name, PlayerShot);
        p.AddComponent<Rigidbody>();
        var sphere = p.AddComponent<SphereCollider>();
        sphere.isTrigger = true;
        sphere.radius = radius;
        Child<MeshRenderer>(p, "Model");
        var shot = p.AddComponent<T>();
        // The model field points at the "Model" child created two lines above.
        Set(shot, "modelTrans", p.transform.Find("Model"));
        Set(shot, "ps", Child<ParticleSystem>(p, "Trail"));
        return p;
    }

    /// <summary>The gas cloud a barrel leaves (Barrel.GenerateGas): a trigger that hurts every second.</summary>
    static GameObject GasCloudAsset()
    {
        var p = Asset("GasSmoke");
        var sphere = p.AddComponent<SphereCollider>();
        sphere.isTrigger = true;
        // The cloud is a trigger 8 units across in radius.
        sphere.radius = 8f;
        Child<ParticleSystem>(p, "Smoke");
        p.AddComponent<BarrelGas>();
        return p;
    }

    static GameObject RootBoxPrefab()
    {
        // Loot boxes sit on the crate layer, the one that the Eagle's range and neither side's
        // shots meet.
        var p = Asset("RootBox", CrateLayer);
        var sphere = p.AddComponent<SphereCollider>();
        sphere.isTrigger = true;
        sphere.radius = 3f;
        Child<MeshRenderer>(p, "Model");
        var box = p.AddComponent<RootBox>();
        var canvas = Child<Canvas>(p, "Canvas").gameObject;
        Set(box, "canvasObj", canvas);
        Set(box, "leftTimeText", Child<Text>(canvas, "LeftTime"));
        Set(box, "fillImage", Child<Image>(canvas, "Fill"));
        var burst = Child(p, "GetParticle", false);
        Set(box, "particleObj", burst);
        Set(box, "particles", new[] { burst.AddComponent<ParticleSystem>() });
        Set(box, "tutorialMessageCanvasGroup", Child<CanvasGroup>(p, "TutorialMessage"));
        // The tutorial message child is hidden right after its text is set.
        Child<Text>(p.transform.Find("TutorialMessage").gameObject, "Message").text = "Get the gold!";
        p.transform.Find("TutorialMessage").gameObject.SetActive(false);
        Set(box, "tutoParticleObj", Child(p, "TutorialParticle", false));
        Auto(box);
        return p;
    }

    static GameObject RewardBoxPrefab()
    {
        var p = Asset("RewardBox");
        var sphere = p.AddComponent<SphereCollider>();
        sphere.isTrigger = true;
        sphere.radius = 3f;
        var box = p.AddComponent<RewardBox>();
        foreach (var grade in new[] { "silver", "gold", "red", "black" })
            Set(box, grade, Child(p, grade));
        var canvas = Child<Canvas>(p, "Canvas").gameObject;
        Set(box, "iconTransform", Child<Image>(canvas, "Icon").transform);
        Set(box, "fillamountBGImage", Child<Image>(canvas, "Fill"));
        Set(box, "leftTimeText", Child<Text>(canvas, "LeftTime"));
        Set(box, "nameText", Child<Text>(canvas, "Name"));
        // The colour list holds just the fill image.
        Set(box, "changeColors", new Graphic[] { canvas.transform.Find("Fill").GetComponent<Image>() });
        Auto(box);
        return p;
    }

    static GameObject FireRangePrefab()
    {
        var p = Asset("FireRangeCanvas");
        p.AddComponent<RectTransform>();
        // A world-space canvas, so the range rings sit in the scene around the ship and are not
        // drawn flat on the screen.
        p.AddComponent<Canvas>().renderMode = RenderMode.WorldSpace;
        var group = Child<CanvasGroup>(p, "Range");
        var range = p.AddComponent<UI_FireRange>();
        Set(range, "canvasGroup", group);
        var circle = UIPart<Image>(group.gameObject, "Circle");
        var cool = UIPart<Image>(group.gameObject, "CoolTime");
        // Each array holds one element: a single circle and a single cool-time ring.
        Set(range, "allCircles", new[] { circle });
        Set(range, "allCircleRect", new[] { circle.rectTransform });
        Set(range, "cooltimeRect", new[] { cool.rectTransform });
        Set(range, "leftCircleRect", UIPart<Image>(group.gameObject, "LeftEdge").rectTransform);
        return p;
    }

    static GameObject HpBarPrefab(string name)
    {
        var p = Asset(name);
        p.AddComponent<RectTransform>();
        UIPart<Image>(p, "Back");
        Set(p.AddComponent<HpBar>(), "topBarImage", UIPart<Image>(p, "Top"));
        return p;
    }

    /// <summary>Prefabs/skill/*: the sailor skills' effects.</summary>
    static void SkillPrefabs()
    {
        // Both meteor variants get the same parts; the meteor starts 40 units up and 10 back from
        // the prefab's origin.
        foreach (var name in new[] { "MeteorFloor", "MeteorEnemy" })
        {
            var p = Asset(name);
            var meteor = p.AddComponent<Meteor>();
            Set(meteor, "meteorTrans", Child<MeshRenderer>(p, "Meteor").transform);
            p.transform.Find("Meteor").localPosition = new Vector3(0, 40, -10);
            Set(meteor, "myParticle", Child<ParticleSystem>(p, "Trail"));
            Set(meteor, "exploParticleObj", Child<ParticleSystem>(p, "Explosion").gameObject);
            Set(meteor, "waterSplashParticleObj", Child<ParticleSystem>(p, "WaterSplash").gameObject);
            Set(meteor, "warnTrans", Child<SpriteRenderer>(p, "Warning").transform);
            // The explosion starts switched off.
            p.transform.Find("Explosion").gameObject.SetActive(false);
            EngineLoop.RegisterPrefab("Prefabs/skill/" + name, p);
        }
        // Overheat persists (lifetime 0, no self-removal); SparkHit removes itself after a second.
        EngineLoop.RegisterPrefab("Prefabs/skill/Overheat", EffectAsset("Overheat", 0f, false));
        EngineLoop.RegisterPrefab("Prefabs/skill/SparkHit", EffectAsset("SparkHit", 1f, true));

        // Spark and Windblast sit on the player shot layer, so LayerMatrix lets them meet only
        // enemy ships.
        var spark = Asset("Spark", PlayerShot);
        spark.AddComponent<SphereCollider>().isTrigger = true;
        Set(spark.AddComponent<Spark>(), "electricSpherePivotTrans", Child<ParticleSystem>(spark, "ElectricSphere").transform);
        EngineLoop.RegisterPrefab("Prefabs/skill/Spark", spark);

        // The windblast pushes out from the player's ship and hits other ships by collision.
        var wind = Asset("Windblast", PlayerShot);
        // The blast's sphere begins at radius 0.
        wind.AddComponent<SphereCollider>().radius = 0f;
        var blast = wind.AddComponent<Windblast>();
        var shield = Child(wind, "Shield");
        Set(blast, "shieldTrans", shield.transform);
        Set(blast, "shieldParticleObj", Child<ParticleSystem>(shield, "ShieldParticle").gameObject);
        Auto(blast);
        EngineLoop.RegisterPrefab("Prefabs/skill/Windblast", wind);
    }

    // ---- serialized fields as Unity leaves them ----

    const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    /// <summary>
    /// Unity never leaves a serialized field null: on top of SceneKit.Fill (engine objects), arrays
    /// of components get one child each, other arrays and lists are empty, plain serializable
    /// classes get a default instance, and curves a ramp from 0 to 1 (a bump for heights).
    /// </summary>
    static T Auto<T>(T c) where T : Component
    {
        // Fill runs first, so the loop below only meets fields it left null.
        Fill(c);
        // The walk goes from the component's own type up to, but not into, MonoBehaviour, so
        // Unity's own fields are left alone.
        for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (var f in t.GetFields(Declared))
            {
                // Static, readonly, NonSerialized and already-set fields are skipped; a second
                // Auto on the same component therefore changes nothing already filled.
                if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized || f.GetValue(c) != null) continue;
                // Only public or SerializeField fields are filled, and none marked
                // HideInInspector.
                if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(HideInInspector))) continue;
                Type ft = f.FieldType;
                object v = null;
                // E.g. a curve field whose name contains "height" gets keys (0,0), (0.5,1), (1,0);
                // any other gets the straight ramp from (0,0) to (1,1).
                if (ft == typeof(AnimationCurve))
                    v = f.Name.ToLowerInvariant().Contains("height")
                        ? new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0))
                        : new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
                else if (ft.IsArray)
                {
                    Type et = ft.GetElementType();
                    // Arrays of GameObject or a component type get one element, a new child named
                    // after the field; e.g. a ParticleSystem[] field "particles" gets a child
                    // "particles" holding a ParticleSystem. Other arrays are left empty.
                    bool part = et == typeof(GameObject) || typeof(Component).IsAssignableFrom(et);
                    var a = Array.CreateInstance(et, part ? 1 : 0);
                    if (part) a.SetValue(AutoPart(c.gameObject, et, f.Name), 0);
                    v = a;
                }
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(ft);
                else if (ft.IsClass && ft.IsSerializable && ft != typeof(string) && !typeof(Delegate).IsAssignableFrom(ft)
                    && !typeof(UnityEngine.Object).IsAssignableFrom(ft)) v = Activator.CreateInstance(ft, true);
                // Types none of the cases handle stay null.
                if (v != null) f.SetValue(c, v);
            }
        return c;
    }

    /// <summary>A UI element: a child with a RectTransform and the component.</summary>
    static T UIPart<T>(GameObject parent, string name) where T : Component
    {
        // The RectTransform is added before the component, so the child is a UI element from the
        // start.
        var go = Child(parent, name);
        go.AddComponent<RectTransform>();
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Makes the child that fills one array slot in Auto and returns what the slot's element type
    /// needs.
    /// </summary>
    static object AutoPart(GameObject owner, Type type, string name)
    {
        var go = Child(owner, name);
        if (type == typeof(GameObject)) return go;
        // A Transform slot gets the child's existing transform; nothing is added.
        if (type == typeof(Transform)) return go.transform;
        // Graphic and Collider are abstract in Unity and AddComponent needs a concrete type, so
        // Image and SphereCollider are used in their place.
        if (type == typeof(Graphic)) type = typeof(Image);
        if (type == typeof(Collider)) type = typeof(SphereCollider);
        return go.AddComponent(type);
    }
}
