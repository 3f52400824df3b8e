/*
 * Runs one play session as a scene singleton: it builds the world, spawns the player ship, docks
 * it at islands or sends it to sea, moves it between worlds through gates, and handles death and
 * respawn. Start generates the world from the saved cube and world numbers, spawns the main ship,
 * then docks at the saved island or starts at sea. InIsland and the departure coroutine switch
 * IsInIsland and the enemy spawn pause, and start or stop helper coroutines by string name, which
 * is the only way those coroutines can be stopped. Death runs PlayerDie, then either a
 * resurrection or DieSure and PlayerReGenerate, which docks again at the saved island.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;

public class GameManager : MonoBehaviour
{
    #region VAR
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null before this object wakes and after it
    /// is destroyed.
    /// </summary>
    public static GameManager Instance;

    [SerializeField] Transform cameraPivotTrans;

    /// <summary>
    /// Holds boxes and objects registered through GenerateRootBox, GenerateRewardBox and AddObject;
    /// InIsland destroys every entry still alive, but the list keeps its entries.
    /// </summary>
    List<GameObject> objectList = new List<GameObject>();

    /// <summary>
    /// Only replaced when SpawnMain returns a non-null ship, so a failed spawn keeps the previous
    /// reference.
    /// </summary>
    public ShipBase playerShip
    {
        get;
        private set;
    }

    public ShipController playerShipController
    {
        get;
        private set;
    }

    public FollowTarget followTarget;

    /// <summary>
    /// True from InIsland until the departure coroutine begins; CheckTimeIsGole reads it to decide
    /// whether the gold timer may run.
    /// </summary>
    public bool IsInIsland;
    public bool IsBossFighting;
    /// <summary>
    /// Set by InIsland and kept after departure, because CheckFarToIsland measures distance from it
    /// and the departure coroutine re-enables it.
    /// </summary>
    public Docking anchoredDock;

    public CameraMoveOpenMenu cameraMoveOpenMenu;
    public WorldMaker worldMaker;
    public WorldManager worldManager;
    public WeatherManager weatherManager;
    #endregion

    #region PREFAB_SOURCE
    [SerializeField] GameObject rootBoxSrc;
    [SerializeField] GameObject rewardBoxSrc;
    [SerializeField] GameObject healParticleSrc;
    #endregion

    private void OnDestroy()
    {
        Instance = null;
    }

    private void OnEnable()
    {
        // A crew upgrade restarts the gold skill timer, so the new sailor level takes effect. This
        // needs MyInventoryDataManager.Instance to exist before this component is enabled.
        MyInventoryDataManager.Instance.UpgradeCrewAction += CheckTimeIsGole;
    }

    private void OnDisable()
    {
        MyInventoryDataManager.Instance.UpgradeCrewAction -= CheckTimeIsGole;
    }

    private void Awake()
    {
        Application.targetFrameRate = 60;
        IsInIsland = false;
        Instance = this;
    }

    /// <summary>
    /// Clears the current world and its map, then builds world worldNum in cube 1. It finds the
    /// gate that leads back to the world the ship came from and places the ship there.
    /// </summary>
    public void LoadWorld(int gateDirection, int worldNum)
    {
        int prevWorldNum = worldManager.selectedWorldData.worldNum;   //来た方向のゲート判定用

        //Worldクリア
        worldManager.ClearWorld();
        //WorldMapクリア
        UI_Manager.Instance.ui_worldMap.ClearWorldMap();
        worldManager.GenerateWorld(1, worldNum);

        int prevDirection = 0;  //来た方向のゲートを調べる
        // Checks all four gates. If none leads to the previous world, prevDirection stays 0 and
        // gate 0 is used. Example: arriving from world 5 when gates[2] leads to world 5 puts the
        // ship at gate 2.
        for (int i = 0; i < 4; ++i)
        {
            if (prevWorldNum == worldManager.gates[i].gateStatus.worldNum)
            {
                prevDirection = i;
                break;
            }
        }


        Gate arrivalGate = worldManager.gates[prevDirection];
        // The ship is placed 30 units behind the gate along its forward and turned to face the
        // opposite way, so it heads away from the gate into the new world.
        playerShip.transform.position = arrivalGate.transform.position - arrivalGate.transform.forward * 30;
        playerShip.transform.forward = -arrivalGate.transform.forward;

        // Stopping the model's tweens and zeroing its offset keeps a leftover animation from
        // moving the model in the new world.
        DOTween.Kill(playerShip.modelTrans, false);
        playerShip.modelTrans.localPosition = Vector3.zero;
        followTarget.isPause = false;
        followTarget.transform.position = playerShip.transform.position;
        followTarget.transform.rotation = Quaternion.Euler(0, -10, 0);


        followTarget.CameraPivotReset();
        playerShipController.SubShipsTeleport(1);

        UI_Manager.Instance.TouchPanelActive(true);

        // While the one-second fade runs, ShipAcceleration pushes the ship forward. When the fade
        // ends, the callback stops it by name and gives control back to the player.
        UI_Manager.Instance.BlackScreenOff(1, () =>
        {
            playerShipController.RestartNearIslandCheck();
            EnemySpawnManager.Instance.isSpawnPause = false;
            playerShip.isBoundaryNoUse = false;
            StopCoroutine("ShipAcceleration");
            UI_Manager.Instance.SetTouchBlock(false);
            MoPubAdManager.Instance.ShowInterstitialAd();
        });

        StartCoroutine("ShipAcceleration");
    }

    /// <summary>
    /// Calls Acceleration with the ship's own acceleration value once per physics step, forever; it
    /// ends only through StopCoroutine("ShipAcceleration").
    /// </summary>
    IEnumerator ShipAcceleration()
    {
        WaitForFixedUpdate wait = new WaitForFixedUpdate();

        while (true)
        {
            playerShip.Acceleration(playerShip.acceleration);

            yield return wait;
        }
    }

    public void MusicOn()
    {
        BGMManager.Instance.masterVolume = 0.8f;
        BGMManager.Instance.PlayBGM("wave_loop_freesound", "bgm_Adventure_Theme");
    }

    /// <summary>
    /// The world must be generated before the island lookup and GetIndex. The ship spawns at the
    /// origin facing 135 degrees, then either docks at the saved island or starts at sea.
    /// </summary>
    void Start()
    {
        /* 音楽/ 効果音再生*/
        if (PlayerInfo.Instance.myData.isMusicOn)
            MusicOn();
        else
            BGMManager.Instance.StopBGM();

        if (PlayerInfo.Instance.myData.isSoundOn)
            AudioManager.Instance.SFXStart();
        else
            AudioManager.Instance.SFXStop();

        if (worldMaker != null && worldManager != null)
        {
            worldManager.GenerateWorld(
                PlayerInfo.Instance.myData.selectedCubeNum,
                PlayerInfo.Instance.myData.selectedWorldNum
            );
        }

        ShipBase spawnPlayer = null;
        ShipController spawnController = null;
        ShipGenerator.Instance.SpawnMain(Vector3.zero, Quaternion.Euler(0, 135, 0), out spawnPlayer, out spawnController);

        if (spawnPlayer != null)
        {
            playerShip = spawnPlayer;
        }

        if (spawnController != null)
        {
            playerShipController = spawnController;
        }

        Island island = worldManager.GetIslandData(PlayerInfo.Instance.myData.selectedIslandId);

        // If no island matches the saved id, the session starts at sea: the screen fades in and
        // steering is on, as after a gate arrival.
        if (island != null)
            InIsland(island.myDock);
        else
        {
            UI_Manager.Instance.TouchPanelActive(true);
            UI_Manager.Instance.BlackScreenOff(1);
            EnemySpawnManager.Instance.isSpawnPause = true;
            EnemySpawnManager.Instance.isSpawnPause = false;
            IsInIsland = false;
        }

        // Runs last, so that Check works on the grid cell of the ship's final position, whether
        // that is the dock or the origin.
        int x, z;
        worldManager.GetIndex(playerShip.transform.position, out x, out z);
        worldManager.Check(x, z);
    }

    public void SetFollowTarget(Transform target)
    {
        followTarget.SetTarget(target);
    }

    /// <summary>
    /// Killing the pivot's tweens and zeroing its position before shaking keeps overlapping shakes
    /// from adding up an offset. The shake uses a vibrato of 20 and a randomness of 360, and it
    /// zeroes the position again when it ends.
    /// </summary>
    public void CameraShake(float duration = 0.2f, float strength = 0.3f, bool fadeOut = true)
    {
        DOTween.Kill(cameraPivotTrans);
        cameraPivotTrans.localPosition = Vector3.zero;
        cameraPivotTrans.DOShakePosition(duration, strength, 20, 360, false, fadeOut)
            .OnComplete(() => cameraPivotTrans.localPosition = Vector3.zero);
    }

    /// <summary>
    /// Works like CameraShake, but it shakes and resets the pivot's local rotation instead of its
    /// position.
    /// </summary>
    public void CameraShakeRotate(float duration = 0.2f, float strength = 0.3f, bool fadeOut = true)
    {
        DOTween.Kill(cameraPivotTrans);
        cameraPivotTrans.localRotation = Quaternion.identity;
        cameraPivotTrans.DOShakeRotation(duration, strength, 20, 360, fadeOut)
            .OnComplete(() => cameraPivotTrans.localRotation = Quaternion.identity);
    }

    /// <summary>
    /// The departure coroutine moves the ship away from the dock. The camera target turns back to a
    /// yaw of -10 over 5 seconds, and touch input returns only when that turn ends, so the player
    /// cannot steer while leaving.
    /// </summary>
    public void OutIsland()
    {
        StartCoroutine(OutIslandControlPlayerShip());

        playerShipController.OutIsland();

        followTarget.transform.DORotate(new Vector3(0, -10, 0), 5, RotateMode.Fast)
            .SetEase(Ease.OutQuart)
            .OnComplete(() => UI_Manager.Instance.TouchPanelActive(true));


        followTarget.isSmooth = true;

        followTarget.isPause = false;
    }

    //장착 선원 스킬 사용 시작<GameManager CHECK>
    public void CheckTimeIsGole()
    {
        // Stopping before starting keeps one timer running at most, so crew upgrades or leaving an
        // island twice do not pay gold twice. A crew upgrade while docked leaves the start to
        // OutIsland, as InIsland stops the timer.
        StopCoroutine("SailorSkillGoldCheck");
        if (!IsInIsland)
            StartCoroutine("SailorSkillGoldCheck");
    }

    /// <summary>
    /// Reads the first sailor in the skill_timeIsGold list. If that sailor is owned, its level sets
    /// the factor: 1 gives 0.2, 2 gives 0.3, 3 gives 0.4, and any other level keeps 0.2. The
    /// coroutine ends at once if the list is empty or the sailor is not owned.
    /// </summary>
    IEnumerator SailorSkillGoldCheck()
    {
        bool isSkillOn = false;
        float totalTime = 0;
        float coolTime = 20;
        float goldFactor = 0.2f;

        List<ESailor> list = SailorDataManager.Instance.skill_timeIsGold;
        if (list.Count > 0)
        {
            MySailorInventory sailorInven = MyInventoryDataManager.Instance.GetMySailorData(list[0]);
            if (sailorInven.isHave)
            {
                switch (sailorInven.level)
                {
                    case 1:
                        goldFactor = 0.2f;
                        break;
                    case 2:
                        goldFactor = 0.3f;
                        break;
                    case 3:
                        goldFactor = 0.4f;
                        break;
                }
                isSkillOn = true;
            }
        }

        if (isSkillOn == false)
        {
            yield break;
        }

        while (true)
        {
            // Subtracting coolTime keeps the leftover time, so payouts come every 20 seconds of
            // scaled time on average. While playerShip is null, the counter stays above 20 and the
            // payout happens on the first frame a ship exists.
            totalTime += Time.deltaTime;
            if (totalTime >= coolTime)
            {
                if(playerShip == null)
                {
                    yield return null;
                    continue;
                }

                totalTime = totalTime - coolTime;
                // The reward row is the ship level minus one, clamped at 0, so level 1 reads row
                // 0. Example: Normalgold 125 with factor 0.2 pays 25 gold; the cast drops any
                // fraction.
                int idx = Mathf.Clamp((int)PlayerInfo.Instance.myData.mainShipLevel - 1, 0, 999);
                EnemyRewardData enemyReward = ShipDataManager.Instance.enemyReward.dataArray[idx];
                long goldValue = 0;
                goldValue = (int)(enemyReward.Normalgold * goldFactor);
                UI_Manager.Instance.AddReward(playerShip.transform.position, new Reward[] { new Reward(EMonenyType.gold, goldValue) });

            }
            yield return null;
        }
    }

    /// <summary>
    /// IsInIsland is cleared at once, but the rest waits for the 6-second move. The dock is
    /// re-enabled only after the "secondbattle" tutorial. CheckTimeIsGole runs last, when
    /// IsInIsland is already false, so the gold timer starts.
    /// </summary>
    IEnumerator OutIslandControlPlayerShip()
    {
        ShipController ctrl = playerShipController;

        DOTween.Kill(ctrl.transform);
        // With SetRelative, the vector is an offset, so the controller ends 28 units ahead of
        // where it started.
        ctrl.transform.DOMove(playerShip.transform.forward * 28, 6)
            .SetEase(Ease.InOutQuad)
            .SetRelative();

        StartCoroutine("CheckFarToIsland");

        IsInIsland = false;

        yield return new WaitForSeconds(6);

        if (anchoredDock != null && TutorialManager.Instance.IsHadTutorial("secondbattle"))
            anchoredDock.DockingActive(true);

        UI_Manager.Instance.UIActiveFade(true);
        TutorialManager.Instance.StartTutorial("move_base");

        if (TutorialManager.Instance.IsHadTutorial("firstbattle") == false)
        {
            // Stopping before starting keeps at most one BattleTutorialCheck running.
            StopCoroutine("BattleTutorialCheck");
            StartCoroutine("BattleTutorialCheck");
        }

        CheckTimeIsGole();
    }



    /// <summary>
    /// Every 0.3 seconds, compares the ship to where it was when this coroutine began. Once it is
    /// more than 60 units away, it waits 4 seconds and starts "firstbattle". The loop ends only
    /// when that tutorial reports as done or playing.
    /// </summary>
    IEnumerator BattleTutorialCheck()
    {
        WaitForSeconds wait = new WaitForSeconds(0.3f);

        Vector3 lastPos = playerShip.transform.position;

        while (true)
        {
            if ((lastPos - playerShip.transform.position).magnitude > 60)
            {
                yield return new WaitForSeconds(4);

                if (TutorialManager.Instance.IsHadTutorial("firstbattle") || TutorialManager.Instance.IsPlaying("firstbattle"))
                    break;

                TutorialManager.Instance.StartTutorial("firstbattle");
            }

            yield return wait;
        }
    }

    IEnumerator CheckFarToIsland()
    {
        while (true)
        {
            Vector3 diff = anchoredDock.transform.position - playerShipController.transform.position;
            // 8100 is a squared distance of 90 units. Enemy spawning resumes once the controller
            // is farther than that from the anchored dock.
            if (diff.sqrMagnitude > 8100)
            {
                break;
            }

            yield return null;
        }
        

        EnemySpawnManager.Instance.isSpawnPause = false;
    }

    /// <summary>
    /// Polls every frame until a main camera exists, then sets its orthographic size once.
    /// </summary>
    IEnumerator WaitCameraOn()
    {
        while(true)
        {
            if(Camera.main != null)
            {
                Camera.main.orthographicSize = 45;
                break;
            }
            yield return null;
        }
    }
    

    public void InIsland(Docking dock)
    {
        UI_Manager.Instance.TouchPanelActive(false);

        // Resetting this flag means the next death shows the ask popup again.
        PlayerInfo.Instance.myData.isWatchDieAskPopup = false;
        
        StopCoroutine("CheckFarToIsland");
        StopCoroutine("SailorSkillGoldCheck");

        if (Camera.main != null)
        {
            Camera.main.orthographicSize = 45;
        }
        else
            StartCoroutine(WaitCameraOn());

        EnemySpawnManager.Instance.isSpawnPause = true;
        UI_Manager.Instance.UIActive(false);

        // An island without a name shows its id instead; for example, id 3 shows "Island 3".
        if (dock.myIsland.status.nameText.Equals(""))
        {
            UI_Manager.Instance.ui_mainGame.SetIslandName("Island " + dock.myIsland.status.islandId);
        }
        else
        {
            UI_Manager.Instance.ui_mainGame.SetIslandName(dock.myIsland.status.nameText);
        }

        anchoredDock = dock;
        anchoredDock.DockingActive(false);


        IsInIsland = true;
        followTarget.IslandCameraSetting(anchoredDock.transform);

        cameraMoveOpenMenu.CombackCameraPivot();

        ShipController playerController = playerShipController;

        playerController.SetAutoDriveMode(false, 0);
        playerController.rigidbody.velocity = Vector3.zero;
        playerController.rigidbody.angularVelocity = Vector3.zero;
        // The ship faces the opposite way from the dock's yaw.
        playerController.transform.rotation = Quaternion.Euler(0,
            anchoredDock.transform.rotation.eulerAngles.y + 180, 0);

        TouchPad.Instance.ForceTouchUp();

        // TransformVector turns the local offset (-22, -2, -22) by the dock's rotation and scale
        // but does not move it; adding the dock's position gives the world point. The ship starts
        // 10 units further along the dock's forward and glides in over 3 seconds.
        Vector3 localPos = new Vector3(-22, -2, -22);
        Vector3 finalPos = (anchoredDock.transform.TransformVector(localPos)) + anchoredDock.transform.position;
        Vector3 startPos = finalPos + anchoredDock.transform.forward * 10;
        playerController.transform.position = startPos;

        playerController.SubShipsTeleport(.6f);
        foreach (var sub in playerController.subShipList)
        {
            // SetUpdate(true) runs these tweens on unscaled time, so they play even when the time
            // scale is not 1.
            sub.transform.DOMove(anchoredDock.transform.forward * (-10), 3)
                  .SetEase(Ease.OutQuad)
                  .SetUpdate(true)
                  .SetRelative();
        }

        // The controller's own InIsland runs only after the ship has arrived.
        playerController.transform.DOMove(finalPos, 3)
            .SetEase(Ease.OutQuad)
            .SetUpdate(true)
            .OnComplete(() => playerController.InIsland());


        TutorialManager.Instance.StartTutorial("start");

		UI_Manager.Instance.BlackScreenOff(.6f, () =>
		{
			UI_Manager.Instance.UIActiveFade(true);
			UI_Manager.Instance.ui_mainGame.UIMode(EUIMode.InIsland);
		});

        // Saves the current cube, world and island, so Start and PlayerReGenerate return to this
        // dock.
        PlayerInfo.Instance.myData.selectedCubeNum = worldManager.selectedWorldData.cubeNum;
        PlayerInfo.Instance.myData.selectedWorldNum = worldManager.selectedWorldData.worldNum;
        PlayerInfo.Instance.myData.selectedIslandId = dock.myIsland.status.islandId;
        PlayerInfo.Instance.SaveData();

        EnemySpawnManager.Instance.DestroyAllEnemies();
        foreach (GameObject go in objectList)
        {
            if (go != null) Destroy(go);
        }
        ObjectPoolManager.Instance.AllDisable();
        Time.timeScale = 1;
    }



    /// <summary>
    /// The first death after docking shows the popup. Once a resurrection sets the flag, the next
    /// death goes straight to DieSure.
    /// </summary>
    public void PlayerDie()
    {
        if (PlayerInfo.Instance.myData.isWatchDieAskPopup == false)
            UI_Manager.Instance.ui_mainGame.deadAskPopupObj.gameObject.SetActive(true);
        else
            DieSure();
    }

    /// <summary>
    /// Revives with 30 percent HP and then runs the given action; DieUseResurrection revives with
    /// 70 percent.
    /// </summary>
    public void DieShowAds(UnityAction action)
    {
        PlayerResurrectionNow(0.3f);
        action();
    }

    public void DieUseResurrection()
    {
        PlayerResurrectionNow(0.7f);
    }

    public void DieSure()
    {
        UI_Manager.Instance.BlackScreenOn(.8f, PlayerReGenerate);
    }

    /// <summary>
    /// Spawns a new main ship where the camera target is, facing 45 degrees. lastLeftHp is taken
    /// from the old ship's maximum HP and the new health from the new ship's. Afterwards it adds a
    /// Windblast child and shield energy of 10 percent of maximum HP.
    /// </summary>
    void PlayerResurrectionNow(float hpPercent)
    {
        if (Time.timeScale != 1)
            TimeScale(1);

        PlayerInfo.Instance.myData.lastLeftHp = (int)(playerShip.myHealth.HP_MAX * hpPercent);
        PlayerInfo.Instance.myData.isWatchDieAskPopup = true;

        ShipBase spawnPlayer = null;
        ShipController spawnController = null;
        ShipGenerator.Instance.SpawnMain(followTarget.transform.position,
            Quaternion.Euler(0, 45, 0),
            out spawnPlayer, out spawnController);

        if (spawnPlayer != null)
        {
            playerShip = spawnPlayer;
        }

        if (spawnController != null)
        {
            playerShipController = spawnController;
        }

        playerShip.myHealth.SetHealthPoint((int)(playerShip.myHealth.HP_MAX * hpPercent), playerShip.myHealth.HP_MAX);
        PlayerInfo.Instance.SaveData();

        Windblast windBlast = Instantiate(Resources.Load<GameObject>("Prefabs/skill/Windblast"),
            playerShip.transform.position, Quaternion.identity, playerShip.transform).GetComponent<Windblast>();

        // Tier is the level divided by 100, plus 1, clamped to 1 to 10. Example: level 250 gives 3
        // and a shield scale of 0.74; level 1200 gives 13, which clamps to 10 and a scale of 1.26.
        int tier = Mathf.Clamp((int)PlayerInfo.Instance.myData.mainShipLevel / 100 + 1, 1, 10);

        float shieldScale = 1f;

        switch (tier)
        {
            case 1:
                shieldScale = 0.57f;
                break;
            case 2:
                shieldScale = 0.68f;
                break;
            case 3:
                shieldScale = 0.74f;
                break;
            case 4: case 5:
                shieldScale = 0.8f;
                break;
            case 6: case 7: case 8:
                shieldScale = 1f;
                break;
            case 9:
                shieldScale = 1.15f;
                break;
            case 10:
                shieldScale = 1.26f;
                break;
        }

        EShipMain key = (EShipMain)tier;
        int level = (int)PlayerInfo.Instance.myData.mainShipLevel;
        SheetData sheet = ShipDataManager.Instance.GetShipSheetData(EShipType.Main, level);
        ShipMainData mainData = ShipDataManager.Instance.GetMainData(key);


        // Damage times cannon count, divided by fire cooldown, then truncated; the Windblast deals
        // 6 times that. Example: damage 50, 4 cannons and a cooldown of 2 give 100, so the
        // Windblast deals 600.
        int myDps = (int)((playerShip.Damage * mainData.cannonCount) / sheet.fireCoolTime);
        float damageFactor = 6;

        float energyFactor = 0.1f;

        windBlast.damage = (int)(myDps * damageFactor);
        windBlast.SetShieldScale(shieldScale);

        playerShip.myHealth.AddShieldEnergy((int)(playerShip.myHealth.HP_MAX * energyFactor));

        AudioManager.Instance.PlaySFX("skill_windblast");
    }

    /// <summary>
    /// The world is rebuilt only if the saved cube or world differs from the loaded one, since the
    /// saved values come from the last dock. Islands, gate enemies and patrols respawn, and the
    /// ship returns at the origin with 10 percent HP.
    /// </summary>
    void PlayerReGenerate()
    {
        if (PlayerInfo.Instance.myData.selectedCubeNum != worldManager.selectedWorldData.cubeNum ||
            PlayerInfo.Instance.myData.selectedWorldNum != worldManager.selectedWorldData.worldNum)
        {
            worldManager.ClearWorld();
            UI_Manager.Instance.ui_worldMap.ClearWorldMap();
            worldManager.GenerateWorld(
                PlayerInfo.Instance.myData.selectedCubeNum, 
                PlayerInfo.Instance.myData.selectedWorldNum
            );
        }

        //stat panel controll
        UI_PatrolCombatStatus statusPanel = UI_Manager.Instance.ui_mainGame.ui_patrolCombatStatus;

        if (statusPanel.gameObject.activeSelf)
        {
            statusPanel.gameObject.SetActive(false);
        }

        foreach(Island respawnIsland in worldManager.islandList) {
            respawnIsland.TryRespawn();
        }
        // Uses the maximum HP of the ship as it was before the respawn.
        PlayerInfo.Instance.myData.lastLeftHp = (int)(playerShip.myHealth.HP_MAX * 0.1f);
        MyInventoryDataManager.Instance.SpawnShipClear();

        foreach (var gate in worldManager.gates)
        {
            gate.TryEnemyRespawn();
        }

        worldManager.PatrolEnemyReset();


        ShipBase spawnPlayer = null;
        ShipController spawnController = null;
        ShipGenerator.Instance.SpawnMain(Vector3.zero,
            Quaternion.Euler(0, 45, 0),
            out spawnPlayer, out spawnController);

        if(spawnPlayer != null)
        {
            playerShip = spawnPlayer;
        }

        if(spawnController != null)
        {
            playerShipController = spawnController;
        }

        playerShip.myHealth.SetHealthPoint((int)(playerShip.myHealth.HP_MAX * 0.1f), playerShip.myHealth.HP_MAX);
         
        Island island = worldManager.GetIslandData(PlayerInfo.Instance.myData.selectedIslandId);

        // With no saved island in this world the ship respawns at sea, playable as at Start.
        if (island != null)
            InIsland(island.myDock);
        else
        {
            UI_Manager.Instance.TouchPanelActive(true);
            UI_Manager.Instance.BlackScreenOff(1);
        }

        // Deactivates everything, then runs Check on the cell that holds the ship's new position.
        worldManager.AllActive(false);
        int x, z;
        worldManager.GetIndex(playerShip.transform.position, out x, out z);
        worldManager.Check(x, z);

        IsBossFighting = false;
    }

    /// <summary>
    /// The object is tracked even if it has no RootBox; in that case the out value is null and the
    /// method returns false.
    /// </summary>
    public bool GenerateRootBox(Vector3 spawnPos, out RootBox rootBox)
    {
        GameObject rootBoxObj = Instantiate(rootBoxSrc, spawnPos, Quaternion.identity);
        rootBox = rootBoxObj.GetComponent<RootBox>();
        objectList.Add(rootBoxObj);
        return rootBox != null;
    }


    public bool GenerateRewardBox(Vector3 spawnPos, out RewardBox rewardBox)
    {
        GameObject rewardBoxObj = Instantiate(rewardBoxSrc, spawnPos, Quaternion.identity);
        rewardBox = rewardBoxObj.GetComponent<RewardBox>();
        objectList.Add(rewardBoxObj);

        return rewardBox != null;
    }

    public void AddObject(GameObject obj)
    {
        objectList.Add(obj);
    }

    public void GenerateTutorialRootBox()
    {
        RootBox rootBox;

        // Places a box that does not destroy itself, holding 300 gold, at an offset of (-10, 0,
        // 22) from the ship.
        if (GenerateRootBox(playerShip.transform.position + new Vector3(-10, 0, 22), out rootBox))
        {
            rootBox.DontSelfDestroy();
            rootBox.AddReward(new Reward(EMonenyType.gold, 300));
        }
    }

    public void AllTutorialOver()
    {
        PlayerInfo.Instance.myData.isWatchedTutorial = true;
        PlayerInfo.Instance.SaveData();
    }

    /// <summary>
    /// Sets the global time scale; InIsland and the resurrection put it back to 1.
    /// </summary>
    public void TimeScale(float factor)
    {
        Time.timeScale = factor;
    }

    //회복 스킬
    public void GenerateHealParticle(Transform parentTrans)
    {
        // The particle becomes a child of the target, 5 units above it and scaled by 10.
        Transform particle = Instantiate(healParticleSrc, parentTrans)
            .transform;
        particle.localPosition = new Vector3(0, 5, 0);
        particle.localScale = Vector3.one * 10;
    }

    public void FirstBattleOver()
    {
        // Invoke waits 1 second of scaled time and calls the method by name.
        Invoke("StartSecondBattle", 1f);
    }

    void StartSecondBattle()
    {
        TutorialManager.Instance.StartTutorial("secondbattle");
    }

    public void TutorialIslandDockOpen()
    {
        // Opens the dock of the island with id 0, if that island exists.
        Island island = worldManager.GetIslandData(0);

        if (island != null)
            island.myDock.DockingActive(true);
    }
}
