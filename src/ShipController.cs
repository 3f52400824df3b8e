/*
 * Drives the player's main ship and the sub ships that sail in formation with it. Awake builds
 * formation slots from line data, spawns equipped sub ships from inventory, picks the main model
 * from the saved level, and links health events to the HP bar and to the saved HP. Start
 * subscribes to touch input, restores saved HP and destination, and starts the polling coroutines.
 * Drag steers, press and release start and stop movement, and a double tap on water starts auto
 * drive. FixedUpdate switches the whole fleet between combat and follow, and island, fog, bush and
 * sunken zones update UI through callbacks from other objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using UnityEngine;

[RequireComponent(typeof(ShipBase))]
public class ShipController : MonoBehaviour
{
  /// <summary>
  /// Filled by AddSubShip. SubShipHealthRegeneration pairs each index here with its own timer, and
  /// OnDestroy destroys every non-null entry.
  /// </summary>
  public List<ShipSubController> subShipList = new List<ShipSubController>();

  /// <summary>
  /// Grid cell from the last neighbourhood check, -1 until CheckNearIslandSpawnEnemyLevel first
  /// fills it; it is passed with the current cell to worldManager.Check.
  /// </summary>
  public int PrevIndexX = -1;
  public int PrevIndexZ = -1;

  /// <summary>
  /// One slot per line transform, and each slot's index equals its position in lineList; a sub ship
  /// is placed at formationList[lineIndex].
  /// </summary>
  [HideInInspector] public List<FormationPos> formationList =
    new List<FormationPos>();

  /// <summary>
  /// Assigned in Awake before the slot loop reads it, so nothing in Awake may use it earlier.
  /// </summary>
  [HideInInspector] public Transform transform;
  [HideInInspector] public new Rigidbody rigidbody;
  private ShipBase myShip;
  private ShipState state;
  private GameObject modelObj;
  private Island nearIsland;
  private List<Transform> lineList;
  [SerializeField] private GameObject formationbackObj;
  [SerializeField] private Transform autoDriveArrowTrans;
  [SerializeField] private Transform destinationArrowTrans;
  private UI_WorldMapSameScale worldMapIcon;

  [SerializeField] private Transform birdPivotTrans;
  private Pirrot myPirrot;
  private ChestBird myChestBird;
  private Eagle myEagle;
  /// <summary>
  /// Seconds that BirdChanceCheck waits before calling BirdChanceOver.
  /// </summary>
  private float birdTime = 300; //5분

  [Header("audioClip")] [SerializeField] private AudioClip steerSmallAudioClip;

  [SerializeField] private AudioClip steerMiddleAudioClip;
  [SerializeField] private AudioClip steerBigAudioClip;
  private AudioSource audioSource;
  /// <summary>
  /// True while the 6-second steering sound cooldown runs; SteerSoundCoolTimeOver clears it.
  /// </summary>
  private bool steerSound;
  /// <summary>
  /// Non-null only while AutoDrive runs; SetAutoDriveMode checks it so a second drive is never
  /// started on top.
  /// </summary>
  private Coroutine autoDriveCoroutine;

  public Coroutine destinationCoroutine;
  /// <summary>
  /// Each counter holds how many zones of that kind overlap the ship: Enter adds one and Exit
  /// removes one, so the effect stays on until the last overlapping zone is left.
  /// </summary>
  private int fogOverlapCount = 0;
  private int bushOverlapCount = 0;
  private int sunkenOverlapCount = 0;

  private void Awake()
  {
    // Components are cached first because the slot loop below already uses transform.
    myShip = GetComponent<ShipBase>();
    transform = GetComponent<Transform>();
    rigidbody = GetComponent<Rigidbody>();
    audioSource = GetComponent<AudioSource>();

    // Loaded once and instantiated once per line.
    GameObject formationPrefab =
      Resources.Load<GameObject>("Prefabs/Formation");

    lineList = ShipLineManager.Instance.GetLineData(ELine.LineType_01);

    for (int i = 0; i < lineList.Count; i++)
    {
      // TransformVector applies the ship's rotation and scale but not its position, which is then
      // added; a local offset (2,0,-3) on an unrotated, unscaled ship at (10,0,10) gives (12,0,7).
      // Slots are parented to the ship, so they move with it.
      Vector3 linePos =
        transform.TransformVector(lineList[i].localPosition) + transform.position;
      FormationPos formation =
        Instantiate(formationPrefab, linePos, Quaternion.identity, transform)
          .GetComponent<FormationPos>();
      formation.index = i;
      formationList.Add(formation);
    }

    // Every owned ship is offered; AddSubShip skips ships that have no slot in the selected
    // formation.
    if (lineList != null)
      foreach (KeyValuePair<int, MyShipInventory> ship in MyInventoryDataManager
        .Instance.myShipDataDic)
      {
        AddSubShip(ship.Value);
      }

    // Tier is level/100 + 1, clamped to 1..10: level 0 gives 1, 250 gives 3, and 1500 gives 16,
    // clamped to 10. The tier is cast to EShipMain to pick the model data.
    int level =
      Mathf.Clamp((int)PlayerInfo.Instance.myData.mainShipLevel / 100 + 1, 1, 10);

    ShipMainData data =
      ShipDataManager.Instance.GetMainData((EShipMain)(level));
    ShipBaseData baseData =
      ShipDataManager.Instance.GetShipBaseData(EShipType.Main);

    // Base data and the exact level are set before the model is spawned.
    myShip.SetBaseData(baseData);
    myShip.SetLevel((int)PlayerInfo.Instance.myData.mainShipLevel);

    myShip.SpawnShipModel(data.modelSrc, ELayerType.Player);

    // Slots stay hidden until FormationMode(true) shows them.
    foreach (FormationPos f in formationList)
    {
      f.SetLayer();
      f.gameObject.SetActive(false);
    }

    if (GameManager.Instance)
      GameManager.Instance.SetFollowTarget(transform);

    autoDriveArrowTrans.gameObject.SetActive(false);
    destinationArrowTrans.gameObject.SetActive(false);

    // HitHpBar saves the remaining HP on every hit; the lambdas below refresh the HP bar on death,
    // heal, hit and direct HP set.
    myShip.myHealth.AddHitAction(HitHpBar);

    int flagId = (int)PlayerInfo.Instance.myData.selectedFlagId;

    // The flag is applied only when FlagManager finds info for the saved id.
    if (FlagManager.Instance.GetFlagInfo(flagId,
          out FlagInfo flagInfo))
      GetComponentInChildren<Flag>().SetFlag(flagInfo.flagMaterial);

    myShip.myHealth.AddDieAction(() =>
    {
      UI_Manager.Instance.ui_mainGame.HpBar(0);
    });

    myShip.myHealth.AddHealAction(() =>
    {
      UI_Manager.Instance.ui_mainGame.HpBar(myShip.myHealth.HpRatio);
    });

    myShip.myHealth.AddHitAction(() =>
    {
      UI_Manager.Instance.ui_mainGame.HpBar(myShip.myHealth.HpRatio);
    });
    myShip.myHealth.AddHpSetAction(() =>
    {
      UI_Manager.Instance.ui_mainGame.HpBar(myShip.myHealth.HpRatio);
    });

    // Collects each CannonManager under this object at this point, after the model spawn.
    GenerateCannonRange();

    // Birds are created from the saved ownership flags.
    if (PlayerInfo.Instance.myData.isHaveEagle)
      GenerateEagle();

    if (PlayerInfo.Instance.myData.isHavePirrot)
      GeneratePirrot();

    if (PlayerInfo.Instance.myData.isHaveThirdRewardBoxSlot)
      GenerateChestBird();
  }

  private void Start()
  {
    // Input handlers are added here and removed in OnDestroy, so TouchPad does not keep calling a
    // destroyed ship.
    TouchPad.Instance.dragAction += TouchDrag;
    TouchPad.Instance.pointerDownAction += TouchDown;
    TouchPad.Instance.pointerUpAction += TouchUp;
    TouchPad.Instance.touchingFixedUpdateAction += Acceleration;
    TouchPad.Instance.doubleTouch += DoubleTouch;

    // The map icon exists only when a world map UI is present; FixedUpdate moves it.
    if (UI_Manager.Instance != null)
      if (UI_Manager.Instance.ui_worldMap)
      {
        worldMapIcon = UI_Manager.Instance.ui_worldMap.GenerateSameScale();
        worldMapIcon.SetPosition(transform.position);
      }

    FollowTarget.Instance.SetTarget(transform);

    myShip.myHealth.AddHitAction(UI_Manager.Instance.Hit);
    // When the ship is about to be destroyed, the game is told the player died and the island
    // status panel is hidden.
    myShip.beforeDestroyAction += GameManager.Instance.PlayerDie;
    myShip.beforeDestroyAction += () =>
     {
       UI_Manager.Instance.ui_mainGame.ui_islandStatus.gameObject
         .SetActive(false);
     };

    // Saved HP is restored only when it is positive; a value of 0 leaves health as Awake set it.
    if (PlayerInfo.Instance.myData.lastLeftHp > 0)
      myShip.myHealth.SetHealthPoint(PlayerInfo.Instance.myData.lastLeftHp,
        PlayerInfo.Instance.PlayerShipHpMax);

    // A destination id of -1 means no destination.
    if (PlayerInfo.Instance.myData.destinationIslandId != -1)
    {
      Island destination =
        GameManager.Instance.worldManager.GetIslandData(PlayerInfo.Instance
          .myData.destinationIslandId);
      SetDestination(destination);
    }

    StartCoroutine(NearIslandCombatCheck());
    // Started by name because StopNearIslandCheck and RestartNearIslandCheck stop it by name, and
    // Unity stops by string only coroutines that were started by string.
    StartCoroutine("CheckNearIslandSpawnEnemyLevel");
    // With the counter still 0, this turns the fog UI off at start.
    CheckFog();
  }

  /// <summary>
  /// Creates the eagle under the bird pivot and spaces the birds around it. Alone, the eagle faces
  /// 0°. With one other bird, it faces that bird's yaw minus 180°, so a bird at 120° puts the eagle
  /// at -60°, which is 300°. With both others present, all three are set to fixed yaws: chest bird
  /// 120°, pirrot 240°, eagle 0°. GeneratePirrot and GenerateChestBird repeat this layout, so a
  /// change must be made in all three.
  /// </summary>
  public void GenerateEagle()
  {
    // At most one eagle.
    if (myEagle != null)
      return;

    GameObject eaglePrefab =
      Resources.Load<GameObject>("Prefabs/Eagle");

    if (eaglePrefab != null)
    {
      GameObject eagleObject = Instantiate(eaglePrefab, birdPivotTrans);
      eagleObject.transform.localPosition = Vector3.zero;
      eagleObject.transform.localScale = Vector3.one;
      myEagle = eagleObject.GetComponent<Eagle>();

      int otherBirdCount = 0;

      if (myChestBird != null)
        otherBirdCount++;

      if (myPirrot != null)
        otherBirdCount++;

      switch (otherBirdCount)
      {
        case 0:
          myEagle.modelTrans.localRotation = Quaternion.Euler(0f, 0f, 0f);
          break;
        case 1:
          if (myChestBird)
            myEagle.modelTrans.localRotation = Quaternion.Euler(0f,
              myChestBird.modelTrans.localRotation.eulerAngles.y - 180f, 0f);
          else
            myEagle.modelTrans.localRotation = Quaternion.Euler(0f,
              myPirrot.modelTrans.localRotation.eulerAngles.y - 180f, 0f);
          break;
        case 2:
          myChestBird.modelTrans.localRotation = Quaternion.Euler(0f, 120f, 0f);
          myPirrot.modelTrans.localRotation = Quaternion.Euler(0f, 240f, 0f);
          myEagle.modelTrans.localRotation = Quaternion.Euler(0f, 0f, 0f);
          break;
      }
    }
  }

  /// <summary>
  /// Same as GenerateEagle for the pirrot: a lone bird faces 0°, a second bird faces opposite the
  /// first, and three birds get fixed yaws of 0°, 120° and 240°.
  /// </summary>
  public void GeneratePirrot()
  {
    // At most one pirrot.
    if (myPirrot != null)
      return;

    GameObject pirrotPrefab =
      Resources.Load<GameObject>("Prefabs/Pirrot");

    if (pirrotPrefab != null)
    {
      GameObject pirrotObject = Instantiate(pirrotPrefab, birdPivotTrans);
      pirrotObject.transform.localPosition = Vector3.zero;
      pirrotObject.transform.localScale = Vector3.one;
      myPirrot = pirrotObject.GetComponent<Pirrot>();

      int otherBirdCount = 0;

      if (myEagle != null)
        otherBirdCount++;

      if (myChestBird != null)
        otherBirdCount++;

      switch (otherBirdCount)
      {
        case 0:
          myPirrot.modelTrans.localRotation = Quaternion.Euler(0f, 0f, 0f);
          break;
        case 1:
          if (myEagle)
            myPirrot.modelTrans.localRotation = Quaternion.Euler(0f,
              myEagle.modelTrans.localRotation.eulerAngles.y - 180f, 0f);
          else
            myPirrot.modelTrans.localRotation = Quaternion.Euler(0f,
              myChestBird.modelTrans.localRotation.eulerAngles.y - 180f, 0f);
          break;
        case 2:
          myChestBird.modelTrans.localRotation = Quaternion.Euler(0f, 120f, 0f);
          myPirrot.modelTrans.localRotation = Quaternion.Euler(0f, 240f, 0f);
          myEagle.modelTrans.localRotation = Quaternion.Euler(0f, 0f, 0f);
          break;
      }
    }
  }

  /// <summary>
  /// Same as GenerateEagle for the chest bird, with the same three-bird yaws.
  /// </summary>
  public void GenerateChestBird()
  {
    // At most one chest bird.
    if (myChestBird != null)
      return;

    GameObject chestBirdPrefab =
      Resources.Load<GameObject>("Prefabs/ChestBird");

    if (chestBirdPrefab != null)
    {
      GameObject chestBirdObject = Instantiate(chestBirdPrefab, birdPivotTrans);
      chestBirdObject.transform.localPosition = Vector3.zero;
      chestBirdObject.transform.localScale = Vector3.one;
      myChestBird = chestBirdObject.GetComponent<ChestBird>();

      int otherBirdCount = 0;

      if (myEagle != null)
        otherBirdCount++;

      if (myPirrot != null)
        otherBirdCount++;

      switch (otherBirdCount)
      {
        case 0:
          myChestBird.modelTrans.localRotation = Quaternion.Euler(0f, 0f, 0f);
          break;
        case 1:
          if (myEagle)
            myChestBird.modelTrans.localRotation = Quaternion.Euler(0f,
              myEagle.modelTrans.localRotation.eulerAngles.y - 180f, 0f);
          else
            myChestBird.modelTrans.localRotation = Quaternion.Euler(0f,
              myPirrot.modelTrans.localRotation.eulerAngles.y - 180f, 0f);
          break;
        case 2:
          myChestBird.modelTrans.localRotation = Quaternion.Euler(0f, 120f, 0f);
          myPirrot.modelTrans.localRotation = Quaternion.Euler(0f, 240f, 0f);
          myEagle.modelTrans.localRotation = Quaternion.Euler(0f, 0f, 0f);
          break;
      }
    }
  }


  /// <summary>
  /// Waits birdTime seconds, then removes birds whose ownership flag is not set.
  /// </summary>
  IEnumerator BirdChanceCheck()
  {
    yield return new WaitForSeconds(birdTime);
    BirdChanceOver();
  }

  /// <summary>
  /// Only the pirrot and the eagle are removed here, and only when the saved data says they are not
  /// owned; the chest bird is never touched.
  /// </summary>
  public void BirdChanceOver()
  {
    if (!PlayerInfo.Instance.myData.isHavePirrot && myPirrot != null)
      Destroy(myPirrot.gameObject);

    if (!PlayerInfo.Instance.myData.isHaveEagle && myEagle != null)
      Destroy(myEagle.gameObject);
  }

  /// <summary>
  /// Each CannonManager found under this object, including inactive ones excluded by default,
  /// builds its fire range.
  /// </summary>
  public void GenerateCannonRange()
  {
    CannonManager[] cannonMgr =
      gameObject.GetComponentsInChildren<CannonManager>();

    foreach (CannonManager c in cannonMgr)
      c.GenerateFireRange();
  }

  void OnDestroy()
  {
    // Skipped when TouchPad.Instance is null; otherwise the same five handlers added in Start are
    // removed.
    if (TouchPad.Instance != null)
    {
      TouchPad.Instance.dragAction -= TouchDrag;
      TouchPad.Instance.pointerDownAction -= TouchDown;
      TouchPad.Instance.pointerUpAction -= TouchUp;
      TouchPad.Instance.touchingFixedUpdateAction -= Acceleration;
      TouchPad.Instance.doubleTouch -= DoubleTouch;
    }

    if (worldMapIcon != null)
      Destroy(worldMapIcon.gameObject);

    // Sub ships are destroyed along with the main ship; null entries are skipped.
    foreach (ShipSubController m in subShipList)
      if (m != null)
        Destroy(m.gameObject);
  }

  /// <summary>
  /// Both regeneration coroutines are stopped before restarting, so entering again resumes from the
  /// current HP instead of running two copies.
  /// </summary>
  public void InIsland()
  {
    StopCoroutine("HealthRegeneration");
    StopCoroutine("SubShipHealthRegeneration");
    StartCoroutine("HealthRegeneration");
    StartCoroutine("SubShipHealthRegeneration");
  }

  public void OutIsland()
  {
    StopCoroutine("HealthRegeneration");
    StopCoroutine("SubShipHealthRegeneration");
    UI_Manager.Instance.ui_mainGame.healSpeech.gameObject.SetActive(false);
  }

  /// <summary>
  /// Regeneration is stopped first so it cannot later write a lower HP over the full value. Only
  /// the main ship's HP is stored in lastLeftHp; sub ships are filled but not saved separately.
  /// </summary>
  public void FullHealth()
  {
    StopCoroutine("HealthRegeneration");
    StopCoroutine("SubShipHealthRegeneration");

    int maxHp = myShip.myHealth.HP_MAX;
    myShip.myHealth.SetHealthPoint(maxHp, maxHp);
    UI_Manager.Instance.ui_mainGame.healSpeech.gameObject.SetActive(false);

    PlayerInfo.Instance.myData.lastLeftHp = myShip.myHealth.HP;
    foreach (ShipSubController s in subShipList)
    {
      maxHp = s.myShip.myHealth.HP_MAX;
      s.myShip.myHealth.SetHealthPoint(maxHp, maxHp);
    }

    PlayerInfo.Instance.SaveData();
  }

  /// <summary>
  /// Heals on a timeline where 0 to full takes ConstValue.HealthRegenerationTime seconds, starting
  /// at the current ratio. With a duration of 60 and HP 30/100, totalTime starts at 18 and full HP
  /// is reached 42 seconds later.
  /// </summary>
  IEnumerator HealthRegeneration()
  {
    // At full HP nothing runs and the heal speech stays hidden.
    if (myShip.myHealth.HpRatio >= 1f)
      yield break;

    UI_Manager.Instance.ui_mainGame.healSpeech.gameObject.SetActive(true);

    float totalTime = 0;
    float duration = ConstValue.HealthRegenerationTime;

    totalTime = duration * myShip.myHealth.HpRatio;

    int prevHp = myShip.myHealth.HP;

    while (true)
    {
      totalTime += Time.deltaTime;
      float ratio = Mathf.Clamp01(totalTime / duration);

      int maxHp = myShip.myHealth.HP_MAX;
      // The value is truncated: maxHp 100 at ratio 0.305 gives 30. HP is written and saved only
      // when this integer changes, not every frame.
      int hp = (int)(maxHp * ratio);
      if (prevHp != hp)
      {
        myShip.myHealth.SetHealthPoint(hp, maxHp);

        PlayerInfo.Instance.myData.lastLeftHp = hp;
        PlayerInfo.Instance.SaveData();
      }

      prevHp = hp;

      // Because the ratio is clamped, the last pass writes exactly maxHp before the loop ends.
      if (ratio >= 1f)
        break;

      yield return null;
    }

    UI_Manager.Instance.ui_mainGame.healSpeech.gameObject.SetActive(false);
  }

  /// <summary>
  /// Heals each sub ship on its own timer, seeded from its current ratio on the same timeline as
  /// the main ship but over HealthRegenerationTimeSub seconds. HP is set each frame and never
  /// saved.
  /// </summary>
  IEnumerator SubShipHealthRegeneration()
  {
    float duration = ConstValue.HealthRegenerationTimeSub;

    List<float> totalTimeList = new List<float>();
    foreach (ShipSubController s in subShipList)
      totalTimeList.Add(s.myShip.myHealth.HpRatio * duration);

    while (true)
    {
      for (int i = 0; i < subShipList.Count; i++)
      {
        if (subShipList[i] == null)
          Debug.Log("보조배가 Null 이에욧");
        else
        {
          if (totalTimeList[i] > duration)
            continue;

          totalTimeList[i] += Time.deltaTime;
          float ratio = Mathf.Clamp01(totalTimeList[i] / duration);

          int maxHp = subShipList[i].myShip.myHealth.HP_MAX;
          int hp = (int)(maxHp * ratio);
          subShipList[i].myShip.myHealth.SetHealthPoint(hp, maxHp);
        }
      }

      // The loop ends once every timer has reached the duration; with no sub ships it ends on the
      // first frame.
      bool isHealthMax = true;
      foreach (float t in totalTimeList)
        if (t < duration)
          isHealthMax = false;
      if (isHealthMax)
        break;

      yield return null;
    }
  }

  void FixedUpdate()
  {
    // Any detected enemy puts the fleet in combat, otherwise it follows. The state is pushed to
    // the main ship and to every sub ship only when it changes, not on every physics step.
    if (myShip.targetFinder.HealthList.Count > 0) //적이 하나라도 잡혔다면
    {
      if (state != ShipState.Combat)
      {
        state = ShipState.Combat;
        myShip.SetState(state);
        foreach (ShipSubController s in subShipList)
          s.SetState(state);
      }
    }
    else
    {
      if (state != ShipState.Follow)
      {
        state = ShipState.Follow;
        myShip.SetState(state);
        foreach (ShipSubController s in subShipList)
          s.SetState(state);

        myShip.SetState(state);
      }
    }

    // The map icon is moved only while the world map is open.
    if (UI_Manager.Instance != null)
      if (UI_Manager.Instance.ui_worldMap != null)
        if (UI_Manager.Instance.ui_worldMap.gameObject.activeSelf)
          if (worldMapIcon)
          {
            worldMapIcon.SetPosition(transform.position);
            worldMapIcon.SetRotation(transform.rotation.eulerAngles.y);
          }
  }

  public void StopNearIslandCheck()
  {
    StopCoroutine("CheckNearIslandSpawnEnemyLevel");
  }

  /// <summary>
  /// Stopped before restarting so two copies never run.
  /// </summary>
  public void RestartNearIslandCheck()
  {
    StopCoroutine("CheckNearIslandSpawnEnemyLevel");
    StartCoroutine("CheckNearIslandSpawnEnemyLevel");
  }
  /// <summary>
  /// Every 0.3 seconds, it hands the previous and current grid cells to worldManager.Check, updates
  /// nearIsland for NearIslandCombatCheck, and sets the spawn level to the main ship level clamped
  /// into that island's enemy range. With a range of 10..30, level 45 gives 30 and level 5 gives
  /// 10.
  /// </summary>
  IEnumerator CheckNearIslandSpawnEnemyLevel()
  {
    // The first cell is recorded before the loop, so the first Check receives a real previous cell
    // rather than -1.
    if (GameManager.Instance)
      GameManager.Instance.worldManager.GetIndex(transform.position, out PrevIndexX,
        out PrevIndexZ);

    yield return null;

    // A single WaitForSeconds is reused for every pass.
    WaitForSeconds wait = new WaitForSeconds(0.3f);

    while (true)
    {
      if (GameManager.Instance != null)
      {
        int currentIndexX, currentIndexZ;
        GameManager.Instance.worldManager.GetIndex(transform.position,
          out currentIndexX,
          out currentIndexZ);

        GameManager.Instance.worldManager.Check(PrevIndexX, PrevIndexZ,
          currentIndexX, currentIndexZ);

        nearIsland =
          GameManager.Instance.worldManager.GetNearIsland(transform.position);

        IslandSheetDataData islandSheetInfo =
          EnemySpawnManager.Instance.islandSheet.dataArray[
            nearIsland.status.islandId];

        int islandEnemyLevelMin = islandSheetInfo.Enemylevelmin;
        int islandEnemyLevelMax = islandSheetInfo.Enemylevelmax;

        int spawnEnemyLevel = Mathf.Clamp(
          (int)PlayerInfo.Instance.myData.mainShipLevel,
          islandEnemyLevelMin, islandEnemyLevelMax);

        EnemySpawnManager.Instance.SpawnLevel = spawnEnemyLevel;
        PrevIndexX = currentIndexX;
        PrevIndexZ = currentIndexZ;
      }

      yield return wait;
    }
  }

  /// <summary>
  /// lineIndex holds one slot index per formation number, and -1 means the ship is not placed in
  /// the current formation. The slot's world position places the new ship, and its local position
  /// becomes the follow offset.
  /// </summary>
  public void AddSubShip(MyShipInventory data)
  {
    int formationNum = (int)PlayerInfo.Instance.myData.selectedFormationNum;
    if (data.lineIndex[formationNum] == -1)
    {
      Debug.Log($"{data.shipType} is not equipped : {data.id}");
      return;
    }

    Vector3 position =
      formationList[data.lineIndex[formationNum]].transform.position;

    ShipSubController subShip = ShipGenerator.Instance.SpawnSubShip(position,
      transform.rotation, myShip,
      formationList[data.lineIndex[formationNum]].transform.localPosition);

    //플레이어 저장 변수에서 함선 레벨
    int playerInfoShipLevel = PlayerInfo.Instance.GetShipLevel(data.shipType);
    // Uses the same tier formula as the main ship: level/100 + 1, clamped to 1..10.
    int level = Mathf.Clamp(playerInfoShipLevel / 100 + 1, 1,
      10);
    ShipSubData subData =
      ShipDataManager.Instance.GetSubShipData(data.shipType, (EShipSub)(level));

    // Falls back to LEVEL_01 data when the tier has no data or no model.
    if (subData == null || subData.modelSrc == null)
      subData = ShipDataManager.Instance.GetSubShipData(data.shipType,
        EShipSub.LEVEL_01);
    ShipBaseData baseData =
      ShipDataManager.Instance.GetShipBaseData(data.shipType);
    
    subShip.SetBaseData(baseData);
    subShip.myShip.SpawnShipModel(subData.modelSrc, ELayerType.Player);
    subShip.myShip.InvenShipData = data;
    subShip.myShip.SetLevel(playerInfoShipLevel);
    // Takes on the current fleet state. When called from Awake, this is the field's initial value.
    subShip.SetState(state);

    // Pop-in animation: the ship grows from 0.3 to 1.3 over 0.3 seconds, then settles to 1 over
    // another 0.3 seconds.
    subShip.transform.localScale = Vector3.one * 0.3f;
    subShip.transform.DOScale(1.3f, 0.3f).OnComplete(() =>
    {
      subShip.transform.DOScale(1f, 0.3f);
    });

    int currentFlagNum = (int)PlayerInfo.Instance.myData.selectedFlagId;

    if (FlagManager.Instance.GetFlagInfo(currentFlagNum,
          out FlagInfo flagInfo))
      subShip.GetComponentInChildren<Flag>()
        .SetFlag(flagInfo.flagMaterial);

    // Links the slot to the new ship before the ship is added to the list.
    formationList[data.lineIndex[formationNum]].SetStatus(subShip);
    subShipList.Add(subShip);
  }

  /// <summary>
  /// Stops the main ship, shows or hides the slots and their background, and pauses or resumes sub
  /// ship following.
  /// </summary>
  public void FormationMode(bool active)
  {
    rigidbody.velocity = Vector3.zero;
    formationbackObj.SetActive(active);
    foreach (FormationPos f in formationList)
      f.gameObject.SetActive(active);
    foreach (ShipSubController s in subShipList)
      s.isFollowPause = active;
  }

  private void TouchDrag(float strength, Vector3 vecNormal, Vector3 vecControl)
  {
    // The pad's 2D direction (x, y) is laid onto the XZ plane as (x, 0, y).
    vecNormal.Set(vecNormal.x, 0, vecNormal.y);

    float angle = myMathf.GetAngleForward(vecNormal);

    // A 10° offset is added and the result is wrapped into 0..360, so 355 becomes 365 and then 5.
    angle += 10f;
    if (angle > 360f)
      angle -= 360f;
    else if (angle < 0f)
      angle += 360f;

    if (!steerSound)
    {
      // The sound is chosen by the gap between the current heading and the target: 10–30° plays
      // the small clip, 30–100° the middle clip, and 100° or more the big clip. A gap of 10° or
      // less plays nothing and starts no cooldown.
      float steer = Mathf.Abs(
        myMathf.GetAngleForward(transform.forward) - angle);

      bool soundCheck = false;
      if (steer > 10 && steer < 30)
      {
        audioSource.clip = steerSmallAudioClip;
        soundCheck = true;
      }
      else if (steer < 100 && steer >= 30)
      {
        audioSource.clip = steerMiddleAudioClip;
        soundCheck = true;
      }
      else if (steer >= 100)
      {
        audioSource.clip = steerBigAudioClip;
        soundCheck = true;
      }

      if (soundCheck)
      {
        // Sounds are limited to one per 6 seconds.
        Invoke(nameof(SteerSoundCoolTimeOver), 6f);
        audioSource.Play();
        steerSound = true;
      }
    }

    myShip.SetTargetAngle(angle);
  }

  private void SteerSoundCoolTimeOver()
  {
    steerSound = false;
  }

  /// <summary>
  /// Any manual touch cancels auto drive.
  /// </summary>
  private void TouchDown(float strength, Vector3 vecNormal, Vector3 vecControl)
  {
    myShip.isMove = true;
    SetAutoDriveMode(false);
  }

  private void TouchUp(float strength, Vector3 vecNormal, Vector3 vecControl)
  {
    myShip.isMove = false;
    // On release, movement stops and the ship's steering is reset.
    myShip.Reset();
  }

  /// <summary>
  /// Casts from the tapped screen point against the Water layer only, up to 1000 units; other hits
  /// are ignored. The flattened direction to the hit point becomes the fixed auto-drive heading. If
  /// auto drive is already running, SetAutoDriveMode keeps the old heading.
  /// </summary>
  private void DoubleTouch(Vector2 screenPos)
  {
    Ray ray = Camera.main.ScreenPointToRay(screenPos);
    Debug.DrawRay(ray.origin, ray.direction * 1000, Color.red, 3f);
    if (Physics.Raycast(ray, out RaycastHit hit, 1000,
          LayerMask.GetMask("Water")))
    {
      Vector3 dir = hit.point - transform.position;
      dir.y = 0;
      dir.Normalize();
      float lookAngle = myMathf.GetAngleForward(dir);
      SetAutoDriveMode(true, lookAngle);
    }
  }

  /// <summary>
  /// Called every fixed update while the pad is held; thrust is the ship's acceleration scaled by
  /// the pad strength.
  /// </summary>
  private void Acceleration(float strength, Vector3 vecNormal, Vector3 vecControl)
  {
    myShip.Acceleration(strength * myShip.acceleration);
  }

  /// <summary>
  /// Every 0.5 seconds, it skips the nearest island when there is none, when it is cleared, or when
  /// it has no dock. Within 100 units of the dock it shows the island status panel, then stays in
  /// the inner loop until the ship moves past 100 units, hides the panel and resumes scanning.
  /// </summary>
  IEnumerator NearIslandCombatCheck()
  {
    WaitForSeconds wait = new WaitForSeconds(0.5f);
    while (true)
    {
      if (nearIsland == null)
      {
        yield return wait;
        continue;
      }

      if (PlayerInfo.Instance.GetIsClearIsland(nearIsland.status.islandId))
      {
        yield return wait;
        continue;
      }

      if (nearIsland.myDock == null)
      {
        yield return wait;
        continue;
      }


      // Compares squared distance to avoid a square root; 100 * 100 = 10000.
      if ((nearIsland.myDock.transform.position - transform.position)
          .sqrMagnitude <
          100 * 100)
      {
        UI_Manager.Instance.ui_mainGame.ui_islandStatus.SetIsland(nearIsland);

        while (true)
        {
          // The first-island tutorial starts inside 90 units, only if it was never completed and
          // is not already playing. nearIsland is read again on each pass, and the other coroutine
          // may replace it.
          if (!TutorialManager.Instance.IsHadTutorial("firstisland") &&
              (nearIsland.myDock.transform.position - transform.position)
              .sqrMagnitude <
              90 * 90 && !TutorialManager.Instance.IsPlaying("firstisland"))
            TutorialManager.Instance.StartTutorial("firstisland");

          if ((nearIsland.myDock.transform.position - transform.position)
              .sqrMagnitude <
              100 * 100)
          {
            yield return wait;
            continue;
          }

          UI_Manager.Instance.ui_mainGame.ui_islandStatus.gameObject
            .SetActive(false);
          yield return wait;
          break;
        }

        continue;
      }

      yield return wait;
    }
  }

  /// <summary>
  /// Snaps each sub ship to its target plus its offset times scale, matches the target's rotation,
  /// and clears velocity and spin. The fleet state field is set to follow, and FixedUpdate switches
  /// it back to combat if enemies are still detected.
  /// </summary>
  public void SubShipsTeleport(float scale = 1)
  {
    state = ShipState.Follow;
    foreach (ShipSubController s in subShipList)
    {
      Vector3 subPos = s.targetTrans.TransformVector(s.offset * scale) +
                       s.targetTrans.position;
      s.SetState(state);
      s.myShip.Reset();
      s.transform.position = subPos;
      s.transform.rotation = s.targetTrans.rotation;
      s.myShip.rigidbody.velocity = Vector3.zero;
      s.myShip.rigidbody.angularVelocity = Vector3.zero;
    }
  }

  public void SetAutoDriveMode(bool isActive, float angle = 0)
  {
    // The angle is applied only when the drive starts. The arrow's yaw is -angle + 90, so an angle
    // of 90 gives 0.
    if (isActive)
    {
      if (autoDriveCoroutine == null)
      {
        autoDriveCoroutine = StartCoroutine(AutoDrive(angle));
        autoDriveArrowTrans.rotation =
          Quaternion.Euler(0, -angle + 90f, 0);
      }
    }
    else
    {
      if (autoDriveCoroutine != null)
      {
        StopCoroutine(autoDriveCoroutine);
        autoDriveCoroutine = null;
      }

      // Deactivating resets the ship even when no drive was running.
      myShip.Reset();
    }

    autoDriveArrowTrans.gameObject.SetActive(isActive);
  }

  /// <summary>
  /// Reapplies the heading and full acceleration on every physics step until
  /// SetAutoDriveMode(false) stops it.
  /// </summary>
  IEnumerator AutoDrive(float angle)
  {
    WaitForFixedUpdate wait = new WaitForFixedUpdate();
    while (true)
    {
      myShip.SetTargetAngle(angle);
      myShip.Acceleration(myShip.acceleration);

      autoDriveArrowTrans.rotation =
        Quaternion.Euler(0, -angle + 90f, 0);
      yield return wait;
    }
  }

  /// <summary>
  /// Any previous arrow coroutine is stopped first. A null island only hides the arrow.
  /// </summary>
  public void SetDestination(Island island)
  {
    if (destinationCoroutine != null)
    {
      StopCoroutine(destinationCoroutine);
      destinationCoroutine = null;
    }

    if (island == null)
    {
      destinationArrowTrans.gameObject.SetActive(false);
      return;
    }

    destinationCoroutine = StartCoroutine(DestinationCoroutine(island));
  }

  IEnumerator DestinationCoroutine(Island island)
  {
    // The dock position is captured once. The arrow then points from the ship toward it every
    // physics step, until SetDestination is called again.
    var pos = island.myDock.transform.position;
    destinationArrowTrans.gameObject.SetActive(true);
    WaitForFixedUpdate wait = new WaitForFixedUpdate();

    while (true)
    {
      Vector3 dir = pos - transform.position;
      dir.y = 0;
      dir.Normalize();
      float angle = myMathf.GetAngleForward(dir);
      destinationArrowTrans.rotation =
        Quaternion.Euler(0, -angle + 90f, 0);
      yield return wait;
    }
  }

  private void OnCollisionEnter(Collision other)
  {
    // Contacts with a relative speed below 3 are ignored; the camera shakes only for objects with
    // a different tag.
    if (other.relativeVelocity.magnitude < 3)
      return;

    if (!other.gameObject.CompareTag(gameObject.tag))
      CameraShakeManager.Instance.CameraShakeRotate(0.4f, 0.4f, true);
  }

  /// <summary>
  /// Saves the remaining HP after a hit, so Start can restore it on the next load.
  /// </summary>
  private void HitHpBar()
  {
    PlayerInfo.Instance.myData.lastLeftHp = myShip.myHealth.HP;
    PlayerInfo.Instance.SaveData();
  }

  /// <summary>
  /// The id is stored as ObscuredInt and read back. The flag is applied to the main ship and every
  /// sub ship only if info is found, and the data is saved in either case.
  /// </summary>
  public void ChangeFlag(int flagNum)
  {
    PlayerInfo.Instance.myData.selectedFlagId =
      (ObscuredInt)flagNum;

    int flagId = (int)PlayerInfo.Instance.myData.selectedFlagId;

    if (FlagManager.Instance.GetFlagInfo(flagId,
          out FlagInfo flagInfo))
    {
      GetComponentInChildren<Flag>()
        .SetFlag(flagInfo.flagMaterial);
      foreach (ShipSubController s in subShipList)
        s.GetComponentInChildren<Flag>()
          .SetFlag(flagInfo.flagMaterial);
    }

    PlayerInfo.Instance.SaveData();
  }

  public void EnterFog()
  {
    fogOverlapCount += 1;
    CheckFog();
  }

  public void ExitFog()
  {
    fogOverlapCount -= 1;
    CheckFog();
  }

  /// <summary>
  /// Smoke is turned on with SetActive and off through smokeObj.Off(), each only when needed. The
  /// passive skill UI is told the fog state, and its out value is not used.
  /// </summary>
  void CheckFog()
  {
    bool onoff = false;

    if (fogOverlapCount > 0)
    {
      if (UI_Manager.Instance.smokeObj.gameObject.activeSelf == false)
      {
        UI_Manager.Instance.smokeObj.gameObject.SetActive(true);
      }

      UI_Manager.Instance.ui_passiveSkill.FogSetActive(true, out onoff);
    }
    else
    {
      if (UI_Manager.Instance.smokeObj.gameObject.activeSelf == true)
      {
        UI_Manager.Instance.smokeObj.Off();
      }

      UI_Manager.Instance.ui_passiveSkill.FogSetActive(false, out onoff);
    }
  }

  public void EnterBush()
  {
    bushOverlapCount += 1;
    CheckBush();
  }

  public void ExitBush()
  {
    bushOverlapCount -= 1;
    CheckBush();
  }

  /// <summary>
  /// Shows the bush passive skill indicator while at least one bush zone overlaps the ship.
  /// </summary>
  void CheckBush()
  {
    bool onoff = false;

    if (bushOverlapCount > 0)
    {
      UI_Manager.Instance.ui_passiveSkill.BushSetActive(true, out onoff);
    }
    else
    {
      UI_Manager.Instance.ui_passiveSkill.BushSetActive(false, out onoff);
    }
  }

  public void EnterSunken()
  {
    sunkenOverlapCount += 1;
    CheckSunken();
  }

  public void ExitSunken()
  {
    sunkenOverlapCount -= 1;
    CheckSunken();
  }

  /// <summary>
  /// Zones counted as sunken drive the rock indicator of the passive skill UI.
  /// </summary>
  void CheckSunken()
  {
    bool onoff = false;

    if (sunkenOverlapCount > 0)
    {
      UI_Manager.Instance.ui_passiveSkill.RockSetActive(true, out onoff);
    }
    else
    {
      UI_Manager.Instance.ui_passiveSkill.RockSetActive(false, out onoff);
    }
  }
}
