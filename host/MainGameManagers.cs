// MainGame setup, part: Managers — the data managers, the spawners, the camera rig and GameManager.
// Roots wake in creation order, so each comes after what its Awake/OnEnable reads:
// SailorDataManager before MyInventoryDataManager (sailor base data), MyInventoryDataManager before
// GameManager (OnEnable subscribes to it). Inspector values come from Resources/Host/*.json.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static SceneKit;

public static partial class Scenes
{
    static void MainGameManagers(MainGameRefs r)
    {
        var sailors = Root("SailorDataManager").AddComponent<SailorDataManager>();
        Data(sailors, "Host/SailorDataManager");
        foreach (var s in sailors.sailorDataList)
        {
            s.characterImage = new Sprite { name = s.id.ToString() };
            s.characterBlackImage = new Sprite { name = s.id + "_black" };
        }
        Root("MyInventoryDataManager").AddComponent<MyInventoryDataManager>();

        var ships = Root("ShipDataManager").AddComponent<ShipDataManager>();
        Data(ships, "Host/ShipDataManager");
        ships.mainUpgradePriceData = Resources.Load<MainUpgradePrice>("Data/MainUpgradePrice");
        foreach (var list in modelLists)
            foreach (object entry in (IList)Get(ships, list))
            {
                GameObject model = shipModels[list + "/" + System.Convert.ToInt32(Get(entry, "id"))];
                Set(entry, "modelSrc", model);
                Set(entry, "enemyModelSrc", model);
                Set(entry, "icon", new Sprite { name = model.name });
            }

        var flags = Root("FlagManager").AddComponent<FlagManager>();
        Data(flags, "Host/FlagManager");
        foreach (var flag in flags.flagList)
        {
            flag.flagMaterial = new Material { name = "Flag_" + flag.id };
            flag.flagTexture = new Texture { name = "Flag_" + flag.id };
        }

        Set(Root("ShipLineManager").AddComponent<ShipLineManager>(), "lineList",
            new List<LineData> { new LineData { id = ELine.LineType_01, src = lineSrc } });

        var spawner = Root("EnemySpawnManager").AddComponent<EnemySpawnManager>();
        spawner.islandSheet = Resources.Load<IslandSheetData>("Data/IslandSheetData");
        Set(spawner, "ghostParticleSrc", ghostParticleSrc);
        r.enemySpawnManager = spawner;

        var generator = Root("ShipGenerator").AddComponent<ShipGenerator>();
        Set(generator, "playerShip", playerShipSrc);
        Set(generator, "enemyShip", enemyShipSrc);
        Set(generator, "subShip", subShipSrc);
        Set(generator, "particleSrc", spawnParticleSrc);

        // Screen-space markers over the ships: HP bars and the fishing boats' icons.
        var bars = OverlayRoot("HpBarCanvas").AddComponent<HpBarManager>();
        Set(bars, "barBigSrc", hpBarBigSrc);
        Set(bars, "barSmallSrc", hpBarSmallSrc);
        Set(bars, "pivot", bars.transform.Find("Pivot"));
        var icons = OverlayRoot("FishingIconCanvas").AddComponent<FishingIconManager>();
        Set(icons, "fishIconSrc", fishIconSrc);
        Set(icons, "pivot", icons.transform.Find("Pivot"));

        // The camera rig: FollowTarget keeps the rig on its target and the camera Offset behind it,
        // looking down 45 degrees onto the target. CameraMoveOpenMenu slides the pivot,
        // the two shakers shake the transforms below it.
        var rig = Root("CameraRig");
        rig.transform.rotation = Quaternion.Euler(0, -10, 0);
        var pivot = Child(rig, "CameraPivot");
        var shake = Child(pivot, "CameraShake");
        var local = Child(shake, "CameraLocal");
        var cameraObj = Child(local, "Main Camera");
        cameraObj.tag = "MainCamera";
        cameraObj.transform.localPosition = new Vector3(0, 42, 0);
        cameraObj.transform.localRotation = Quaternion.Euler(45, 0, 0);
        var camera = cameraObj.AddComponent<Camera>();
        camera.orthographic = true;
        camera.orthographicSize = 45;
        camera.farClipPlane = 1000;
        var follow = rig.AddComponent<FollowTarget>();
        follow.cameraPivot = pivot.transform;
        var menuMove = pivot.AddComponent<CameraMoveOpenMenu>();
        Set(menuMove, "cameraPivot", pivot.transform);
        r.mainCamera = camera;
        r.followTarget = follow;

        var light = Root("Directional Light");
        light.transform.rotation = Quaternion.Euler(50, -30, 0);
        r.directionalLight = light.AddComponent<Light>();

        Set(Root("CameraShakeManager").AddComponent<CameraShakeManager>(), "cameraLocalTrans", local.transform);
        Root("OrientationCheck").AddComponent<OrientationCheck>();
        Root("UI_GeneratorManager").AddComponent<UI_GeneratorManager>();
        Root("UI_ExploreManager").AddComponent<UI_ExploreManager>();
        Root("FaceBook").AddComponent<FaceBook>();

        var game = Root("GameManager").AddComponent<GameManager>();
        Set(game, "cameraPivotTrans", shake.transform);
        game.followTarget = follow;
        game.cameraMoveOpenMenu = menuMove;
        Set(game, "rootBoxSrc", rootBoxSrc);
        Set(game, "rewardBoxSrc", rewardBoxSrc);
        Set(game, "healParticleSrc", healParticleSrc);
        r.gameManager = game;
    }

    /// <summary>A screen-space canvas root (1080 x 1920 reference) with a CanvasGroup and a Pivot for its items.</summary>
    static GameObject OverlayRoot(string name)
    {
        var root = Root(name);
        root.AddComponent<RectTransform>().sizeDelta = new Vector2(1080, 1920);
        root.AddComponent<Canvas>();
        root.AddComponent<CanvasGroup>();
        Child(root, "Pivot").AddComponent<RectTransform>();
        return root;
    }
}
