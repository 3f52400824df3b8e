// MainGame setup, part: World — the six boss prefabs and their parts. Each has the children and
// components its script looks up; attacks a clip would time carry their events (HostAnimEvents).
using UnityEngine;
using static SceneKit;
using static WorldKit;

static class WorldBosses
{
    /// <summary>Boss root: body collider on the enemy layer (player shots and finders meet it), Health, model.</summary>
    static GameObject Body(string name, float radius)
    {
        var p = Prefab(name, EnemyLayer);
        Sphere(p, radius, false);
        p.AddComponent<Health>();
        Model(p);
        return p;
    }

    static Transform ModelOf(GameObject p) { return p.transform.Find("Model"); }

    public static GameObject Kraken()
    {
        var p = Body("Kraken", 12);
        var kraken = p.AddComponent<Kraken>();
        // Each Set writes a serialized field by reflection, looking through the Kraken type and
        // its base types; a name no type in that chain declares throws MissingFieldException, so
        // these strings must match the field names exactly.
        Set(kraken, "warningSrc", WarnPrefab("KrakenWarning"));
        Set(kraken, "modelTrans", ModelOf(p));
        // Three leg prefabs, one per type: KrakenLeg gives types 1 and 2 the swipe collider timing
        // and type 3 the cannon setup.
        Set(kraken, "legSrc", KrakenLeg(1));
        Set(kraken, "legHammerSrc", KrakenLeg(2));
        Set(kraken, "legCannonSrc", KrakenLeg(3));
        Set(kraken, "krakenMiniSrc", KrakenMini());
        // Built inactive, so the in-place particle object stays hidden; the explosion below is a
        // separate prefab whose AutoDestroy removes it after 2 seconds.
        Set(kraken, "destroyParticleObj", Child(p, "DestroyParticle", false));
        Set(kraken, "destroyParticleSrc", Effect("KrakenExplosion", 2f));
        return p;
    }

    /// <summary>
    /// A tentacle: types 1 and 2 swipe once (the clip turns the hit on and off, then it sinks); type 3
    /// carries the Krakennon cannons, which the clip fires on every attack.
    /// </summary>
    static GameObject KrakenLeg(int type)
    {
        var p = Prefab("KrakenLeg" + type, EnemyLayer);
        // A solid sphere of radius 4, so player shots and finders on the enemy layer meet the
        // leg's body.
        Sphere(p, 4, false);
        p.AddComponent<Health>();
        var model = Child(p, "Model");
        model.AddComponent<MeshRenderer>();
        if (type == 3)
        {
            // Cannon leg: Attack returns to Idle after one 1.5 s play, the Die trigger maps to
            // Dead, and Fire is sent at normalized 0.5, which is 0.75 s into the clip.
            Anim(model, 1.5f, "Attack", "Die>Dead", "Attack 0.5 Fire");
            model.AddComponent<Krakennon>();
            // Cannon i sits at local x = i*2-1, so i=0 gives -1 and i=1 gives +1, both 8 up and 2
            // forward on the model.
            for (int i = 0; i < 2; i++) At(Child(model, "Cannon" + i), i * 2 - 1, 8, 2).AddComponent<Cannon>();
        }
        else Anim(model, 1.5f, "Attack", "Die>Dead", "Attack 0.4 ColliderOn", "Attack 0.8 ColliderOff");
        model.AddComponent<KrakenLegTrigger>();
        // An active trigger sphere of radius 8 on the enemy shot layer, moved 6 forward.
        var hit = HitZone<Hit>(p, "AttackHit", 8, true);
        At(hit.gameObject, 0, 0, 6);
        // The collider starts disabled; KrakenLeg receives this same collider as attackCollider.
        hit.GetComponent<Collider>().enabled = false;
        var leg = p.AddComponent<KrakenLeg>();
        Set(leg, "attackRange", Child<SpriteRenderer>(p, "AttackRange"));
        Set(leg, "attackCollider", hit.GetComponent<Collider>());
        Set(leg, "waterSplashObj", Child(p, "WaterSplash", false));
        Set(leg, "modelTrans", model.transform);
        Set(leg, "hit", hit);
        Set(leg, "burstParticle", Particles(p, "Burst"));
        Set(leg, "swipeParticle", Particles(p, "Swipe"));
        return p;
    }

    /// <summary>A small kraken that surfaces and homes on the player, blowing up on contact.</summary>
    static GameObject KrakenMini()
    {
        var p = Prefab("KrakenMini", EnemyLayer);
        var body = p.AddComponent<Rigidbody>();
        // Gravity off keeps the body from falling; drag 1 damps its velocity.
        body.useGravity = false;
        body.drag = 1f;
        Sphere(p, 2, false);
        p.AddComponent<Health>();
        var mini = p.AddComponent<KrakenMini>();
        Set(mini, "modelTrans", Model(p));
        Set(mini, "splashPaticleObj", Child(p, "Splash"));
        Set(mini, "explosionParticleObj", Child(p, "Explosion", false));
        // The bomb trigger has radius 3 and starts active; it is wider than the radius-2 body.
        HitZone<KrakenMiniBomb>(p, "Bomb", 3, true);
        return p;
    }

    public static GameObject Shark()
    {
        var p = Body("Shark", 6);
        var body = p.AddComponent<Rigidbody>();
        body.useGravity = false;
        body.drag = 1f;
        // Mouse and Jump each go back to Idle after one 1 s play; no trigger maps and no clip
        // events are given.
        Anim(ModelOf(p).gameObject, 1f, "Mouse,Jump", "");
        var shark = p.AddComponent<Shark>();
        Set(shark, "modelTrans", ModelOf(p));
        // The spit pivot sits 1 up and 8 forward of the root.
        Set(shark, "mouseFirePivot", At(Child(p, "MouseFirePivot"), 0, 1, 8).transform);
        Set(shark, "dashWarningObj", Warn(p, "DashWarning"));
        Set(shark, "warnCircleObj", Warn(p, "WarnCircle"));
        Set(shark, "mouseSrc", SharkMouse());
        // The root's only collider is the solid sphere Body added, so GetComponent returns that
        // body collider.
        Set(shark, "myCol", p.GetComponent<Collider>());
        // Fin and jump hit zones are built inactive, with radii 6 and 10.
        Set(shark, "hitFin", HitZone<Hit>(p, "HitFin", 6, false));
        Set(shark, "hitJump", HitZone<Hit>(p, "HitJump", 10, false));

        var cannon = Child<SharkCannon>(p, "Cannon");
        // Prefab's default layer is 0, and the shot gets no collider, only a model; damage comes
        // from hitProjectile, the falling shell.
        var shot = Prefab("SharkShot");
        Model(shot);
        Set(cannon, "projectileSrc", shot);
        Set(cannon, "hitProjectile", SharkProjectile());
        // Two muzzles, 2 to either side and 3 up from the cannon.
        Set(cannon, "cannonTrans", new[] { At(Child(cannon.gameObject, "Muzzle0"), -2, 3, 0).transform, At(Child(cannon.gameObject, "Muzzle1"), 2, 3, 0).transform });
        Set(cannon, "smokeTrans", Child(cannon.gameObject, "Smoke").transform);
        Set(cannon, "smokeParticle", Particles(cannon.gameObject, "SmokeParticle"));
        return p;
    }

    /// <summary>A tooth the shark spits: homes on the player and dies on its first hit.</summary>
    static GameObject SharkMouse()
    {
        var p = Prefab("SharkMouse", EnemyLayer);
        var body = p.AddComponent<Rigidbody>();
        body.useGravity = false;
        body.drag = 1f;
        Sphere(p, 2, false);
        p.AddComponent<Health>();
        // A bare Animator: no clip length, exits or events are set here, unlike the parts built
        // through Anim.
        Child(p, "Model").AddComponent<Animator>();
        // The teeth trigger has radius 2.5 and starts active, a little wider than the radius-2
        // body.
        HitZone<Hit>(p, "Teeth", 2.5f, true);
        p.AddComponent<SharkMouse>();
        return p;
    }

    /// <summary>A shell falling from the sky onto a warned spot.</summary>
    static GameObject SharkProjectile()
    {
        var p = Prefab("SharkProjectile");
        var shell = p.AddComponent<SharkProjectile>();
        Set(shell, "modelTrans", Model(p));
        var warning = Child<SpriteRenderer>(p, "Warning");
        // The marker sprite is scaled uniformly by 8.
        warning.transform.localScale = Vector3.one * 8;
        Set(shell, "warningSr", warning);
        Set(shell, "waterSplashObj", Child(p, "WaterSplash", false));
        // Built inactive; the Hit zone has radius 6 on the enemy shot layer.
        Set(shell, "hitObj", HitZone<Hit>(p, "Hit", 6, false));
        return p;
    }

    public static GameObject Siren(GameObject tornado)
    {
        var p = Body("Siren", 8);
        var model = ModelOf(p).gameObject;
        // In the 2 s clip, AttackType 1 warns at 0.2 s, plays the sound at 0.8 s, and holds the
        // harp hit from 1.0 s to 1.5 s; type 2 shares that hit window; type 3 warns at 0.2 s and
        // starts the EMP at 1.2 s.
        Anim(model, 2f, "Attack", "",
            "Attack:AttackType=1 0.1 ThrowHarpWarnOn", "Attack:AttackType=1 0.4 ThrowHarpSound",
            "Attack:AttackType=1 0.5 HarpHitOn", "Attack:AttackType=1 0.75 HarpHitOff",
            "Attack:AttackType=2 0.1 CircleWarnOn", "Attack:AttackType=2 0.5 HarpHitOn", "Attack:AttackType=2 0.75 HarpHitOff",
            "Attack:AttackType=3 0.1 EmpWarnOn", "Attack:AttackType=3 0.6 EmpOn");
        // The listener sits on the model because HostAnimEvents sends its messages to that object.
        model.AddComponent<SirenEventListener>();
        var siren = p.AddComponent<Siren>();
        // These fields are assigned directly rather than through Set; the harp hit has radius 12
        // and sits 20 ahead, inactive like its warning.
        siren.harpHit = HitZone<Hit>(p, "HarpHit", 12, false);
        At(siren.harpHit.gameObject, 0, 0, 20);
        siren.harpWarnObj = At(Warn(p, "HarpWarn"), 0, 0, 20);
        siren.empWarnObj = Warn(p, "EmpWarn");
        siren.circleWarnObj = At(Warn(p, "CircleWarn"), 0, 0, 20);
        // The shock wave grows a solid sphere; ships meet it as a collision (SirenEmp.OnCollisionEnter).
        var emp = Child(p, "Emp", false);
        emp.layer = EnemyShot;
        // The radius starts at 0, and the sphere is solid rather than a trigger.
        Sphere(emp, 0, false);
        siren.sirenEmp = emp.AddComponent<SirenEmp>();
        // Linear maps 0 to 0 and 1 to 1.
        Set(siren.sirenEmp, "animCurve", Linear());
        Set(siren, "harpParticleSystem", Particles(p, "HarpParticle"));
        Set(siren, "tornadoSrc", tornado);
        return p;
    }

    public static GameObject Tree()
    {
        var p = Body("Tree", 10);
        var model = ModelOf(p).gameObject;
        // AttackType 1 runs two strikes in one 2 s clip: circle warn 0.1 s, hit 0.6 s, off 0.8 s,
        // then quad warn 0.9 s, hit 1.4 s, off 1.6 s; type 2 is the saw, warning at 0.2 s and
        // hitting from 1.0 s to 1.6 s.
        Anim(model, 2f, "Attack", "",
            "Attack:AttackType=1 0.05 CircleWarnOn", "Attack:AttackType=1 0.3 CircleHitOn", "Attack:AttackType=1 0.4 CircleOff",
            "Attack:AttackType=1 0.45 QuadWarnOn", "Attack:AttackType=1 0.7 QuadHitOn", "Attack:AttackType=1 0.8 QuadOff",
            "Attack:AttackType=2 0.1 SawWarnOn", "Attack:AttackType=2 0.5 SawHitOn", "Attack:AttackType=2 0.8 SawOff");
        model.AddComponent<TreeEventerListener>();
        var tree = p.AddComponent<Tree>();
        // The circle strike sits 25 ahead and the quad strike 30 ahead; the saw below is centred
        // on the boss with radius 25.
        tree.circleWarnObj = At(Warn(p, "CircleWarn"), 0, 0, 25);
        tree.circleHitObj = HitZone<Hit>(p, "CircleHit", 10, false);
        At(tree.circleHitObj.gameObject, 0, 0, 25);
        tree.quadWarnObj = At(Warn(p, "QuadWarn"), 0, 0, 30);
        tree.quadHitObj = HitZone<Hit>(p, "QuadHit", 12, false);
        At(tree.quadHitObj.gameObject, 0, 0, 30);
        tree.sawWarnObj = Warn(p, "SawWarn");
        tree.sawHitObj = HitZone<Hit>(p, "SawHit", 25, false);

        // A branch shoots 60 units along its forward (it grows on its Z scale).
        var branch = Prefab("TreeBranch", EnemyShot);
        // A 3x3x60 trigger box centred at z=30, so it spans z 0 to 60 from the branch origin.
        Box(branch, new Vector3(3, 3, 60), true, new Vector3(0, 0, 30));
        branch.AddComponent<Hit>();
        branch.AddComponent<TreeBranch>();
        Model(branch);
        Set(tree, "branchSrc", branch);
        Set(tree, "branchQuadWarnSrc", WarnPrefab("BranchQuadWarn"));
        Set(tree, "branchCircleWarnSrc", WarnPrefab("BranchCircleWarn"));
        return p;
    }

    public static GameObject Turtle()
    {
        var p = Body("Turtle", 14);
        for (int i = 0; i < 4; i++)
        {
            // Even i puts a leaf on the left (x -14, yaw -60) and odd i on the right (x 14, yaw
            // 60); i<2 puts it forward (z 10) and i>=2 back (z -10), so i=3 gives (14, 0, -10)
            // with yaw 60.
            var leaf = At(Child(p, "TurtleLeaf" + i), i % 2 == 0 ? -14 : 14, 0, i < 2 ? 10 : -10, i % 2 == 0 ? -60 : 60);
            // In the 1.2 s clip, AttackOn comes at 0.6 s, ColliderOff at 0.84 s and
            // AttackObjectOff at 1.14 s.
            Anim(leaf, 1.2f, "Attack", "", "Attack 0.5 AttackOn", "Attack 0.7 ColliderOff", "Attack 0.95 AttackObjectOff");
            var splash = HitZone<Hit>(leaf, "WaterSplash03", 6, true);
            At(splash.gameObject, 0, 0, 12);
            // The warning marker is built active and placed at the same 12-forward spot as the
            // splash hit.
            Warn(leaf, "warning", true).transform.localPosition = new Vector3(0, 0, 12);
            Set(leaf.AddComponent<TurtleLeaf>(), "myHit", splash);
        }

        var flowerObj = At(Child(p, "Flower"), 0, 6, 0);
        // The Charging and Attack entries fire only if those states are ever current; only Gas and
        // End are set to return to Idle.
        Anim(flowerObj, 1.5f, "Gas,End", "", "Charging 0.1 ChargingOn", "Attack 0.1 BeamOn", "End 0.1 Off",
            "Gas 0.2 TurtleGasWarning", "Gas 0.8 TurtleGasParticle");
        var flower = flowerObj.AddComponent<TurtleFlower>();
        Set(flower, "chargingParticleObj", Child(flowerObj, "Charging", false));
        var beam = Child(flowerObj, "Beam", false);
        Set(flower, "beamParticleObj", beam);
        var beamHit = Child(beam, "BeamHit");
        beamHit.layer = EnemyShot;
        // A 6x6x80 trigger box centred at z=40 covers z 0 to 80 along the flower's forward; it
        // sits under the inactive Beam object.
        Box(beamHit, new Vector3(6, 6, 80), true, new Vector3(0, 0, 40));
        var solarBeam = beamHit.AddComponent<HitContinuous>();
        // HitContinuous gets a 0.5 s interval here; the gas zones keep their default.
        solarBeam.interval = 0.5f;
        Set(flower, "gasParticleBuster", Particles(flowerObj, "GasBurst"));
        Set(flower, "gasSrc", GasPrefab("TurtleGas", 10, 6));
        Set(flower, "circleWarningObj", Warn(flowerObj, "GasWarning"));
        Set(flower, "myHit", HitZone<HitContinuous>(flowerObj, "GasHit", 10, false));

        // Seed flowers on the shell; each looks out along its up axis (pitched flat), firing within 25 degrees.
        var seed = BarrelPrefab("TurtleSeed", GasPrefab("SeedPoison", 5, 3));
        var smalls = new TurtleSmallFlower[3];
        for (int i = 0; i < smalls.Length; i++)
        {
            // The three flowers get yaw 0, 120 and 240 and pitch 90, all 4 up.
            var s = At(Child(p, "SmallFlower" + i), 0, 4, 0, i * 120, 90);
            Anim(s, 1f, "Attack", "", "Attack 0.5 SeedFire");
            smalls[i] = s.AddComponent<TurtleSmallFlower>();
            Set(smalls[i], "projectileSrc", seed);
            Set(smalls[i], "warningObj", Warn(s, "Warning", true).transform);
        }

        var turtle = p.AddComponent<Turtle>();
        Set(turtle, "mySmallFlowers", smalls);
        Set(turtle, "modelTrans", ModelOf(p));
        Set(turtle, "solarBeam", solarBeam);
        return p;
    }

    public static GameObject IslandBoss()
    {
        var p = Body("IslandBoss", 25);
        // No gas is passed, so the shell carries its own Hit; all four cannons share this shell
        // prefab and the warning prefab below.
        var shell = BarrelPrefab("BossShell");
        var warn = WarnPrefab("BossCannonWarning");
        for (int i = 0; i < 4; i++)
        {
            // The cannons sit on a ring of radius 20, 8 up, each yawed to its angle so it faces
            // outward: i=1 gives (20, 8, about 0) with yaw 90, and i=2 gives (0, 8, -20) with yaw
            // 180.
            var c = At(Child(p, "Cannon" + i), 20 * Mathf.Sin(i * Mathf.PI / 2), 8, 20 * Mathf.Cos(i * Mathf.PI / 2), i * 90);
            Model(c, "boss_island_cannon");
            var cannon = c.AddComponent<IslandBossCannon>();
            Set(cannon, "projectileSrc", shell);
            Set(cannon, "warnObjSrc", warn);
        }
        var boss = p.AddComponent<IslandBoss>();
        Set(boss, "volcanoParticle", Particles(p, "Volcano"));
        Set(boss, "volcanoSrc", MeteorPrefab());
        Set(boss, "warnTorpedoSrc", WarnPrefab("TorpedoWarning"));
        Set(boss, "torpedoSrc", TorpedoPrefab());
        Set(boss, "circleWarnObj", Warn(p, "GasWarning"));
        Set(boss, "gasParticleObj", Child(p, "GasParticle", false));
        Set(boss, "gasSmokeSrc", GasPrefab("IslandBossGas", 30, 8));
        Set(boss, "cannonExploSrc", Effect("CannonExplosion", 2f));
        return p;
    }

    /// <summary>
    /// A volcano rock: falls from its start offset, then the impact zone (a trigger under the body,
    /// which carries the Hit) comes on with the explosion.
    /// </summary>
    static GameObject MeteorPrefab()
    {
        var p = Prefab("VolcanoMeteor");
        // The kinematic Rigidbody is not moved by physics; the root has no collider of its own.
        p.AddComponent<Rigidbody>().isKinematic = true;
        p.AddComponent<Hit>();
        var meteor = p.AddComponent<Meteor>();
        // The rock starts 15 to the side and 80 up.
        var rock = At(Child(p, "Meteor"), 15, 80, 0);
        Set(meteor, "meteorTrans", rock.transform);
        Set(meteor, "myParticle", rock.AddComponent<ParticleSystem>());
        var blast = Child(p, "Explosion", false);
        blast.layer = EnemyShot;
        // A trigger sphere of radius 7 on the enemy shot layer, inside the Explosion object, which
        // is built inactive.
        Sphere(blast, 7, true);
        Set(meteor, "exploParticleObj", blast);
        Set(meteor, "waterSplashParticleObj", Child(p, "WaterSplash", false));
        Set(meteor, "warnTrans", Warn(p, "Warning").transform);
        return p;
    }

    static GameObject TorpedoPrefab()
    {
        var p = Prefab("Torpedo", EnemyShot);
        // The torpedo is a radius-2 trigger on the enemy shot layer, and gravity does not pull it.
        p.AddComponent<Rigidbody>().useGravity = false;
        Sphere(p, 2, true);
        p.AddComponent<Hit>();
        var torpedo = p.AddComponent<Torpedo>();
        Set(torpedo, "modelTrans", Model(p));
        Set(torpedo, "veloAnimCurve", Linear());
        Set(torpedo, "waterSplashObj", Child(p, "WaterSplash"));
        return p;
    }
}
