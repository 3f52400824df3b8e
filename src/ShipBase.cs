/*
 * Runs one ship as a Unity component: physics movement, steering toward a target heading, weapon
 * targeting, its health bar, and the death, reward and teardown sequence. Acceleration, turn speed
 * and damage are recomputed on every read from sheet data, branching on whether the ship is an
 * inventory sub-ship, the player ship or an enemy. Awake caches components and hooks Health
 * events; SpawnShipModel then builds the model, layers and weapon list; baseData and myType must
 * be set before Start and SetLevel, which read them. Each physics step turns the ship, hands
 * targets to weapons and clamps it inside the world. On death a tween sinks the model and then
 * calls ShipDestroy, which notifies listeners, pays out drops or removes the inventory entry, and
 * destroys the object.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Rigidbody))]
public class ShipBase : MonoBehaviour
{
    /// <summary>
    /// Signature of the callback that ShipDestroy invokes with this ship before it is taken off the
    /// enemy list.
    /// </summary>
    public delegate void EnemyIslandRemoveCheck(ShipBase shipBase);
    /// <summary>
    /// Invoked through a null-conditional call, so leaving it unassigned is allowed.
    /// </summary>
    public EnemyIslandRemoveCheck checkDelegate;
    //Target order
    [SerializeField]
    private EShipType[] orderList;

    /// <summary>
    /// Multiplied into every branch of acceleration, after any flag or type scaling.
    /// </summary>
    public float accelerationFactor = 1;
    /// <summary>
    /// Multiplied into every branch of turnSpeed.
    /// </summary>
    public float turnSpeedFactor = 1;
    /// <summary>
    /// Used only by the player-ship and enemy branches of Damage; inventory ships ignore it.
    /// </summary>
    public float DamageFactor = 1;
    public ShipBaseData baseData;
    /// <summary>
    /// When true, FixedUpdate skips the Boundary clamp, so the ship can leave the world bounds.
    /// </summary>
    public bool isBoundaryNoUse;
    [HideInInspector]
    public float bonusTurnSpeed;
    [HideInInspector]
    public Rigidbody rigidbody;
    [HideInInspector]
    public Transform transform;
    [HideInInspector]
    public Transform modelTrans;
    public bool isMove;
    public TargetFinder targetFinder;
    /// <summary>
    /// Lets ShipRotate turn the ship even while its velocity is zero.
    /// </summary>
    public bool isRotateMode;
    //목표 각도 //무시할 값 = -999
    private float targetAngle = -999;
    public List<WeaponBase> weaponList = new List<WeaponBase>();
    [SerializeField]
    private bool isHolding;
    /// <summary>
    /// The four layer ids are resolved by name in Awake; LayerMask.NameToLayer returns -1 for a
    /// name that does not exist.
    /// </summary>
    private int enemyLayer;
    private int enemyProjectileLayer;
    private int playerLayer;
    private int playerProjectileLayer;
    [SerializeField]
    private ELayerType myType;
    /// <summary>
    /// Created in Start, except for Ghost ships, which never get a bar; every use is null-checked.
    /// </summary>
    private HpBar hpBar;
    /// <summary>
    /// Non-null marks an inventory sub-ship; each stat getter and ShipDestroy test it first.
    /// </summary>
    private MyShipInventory invenShipData;
    [SerializeField]
    private GameObject seaWaveParticle;
    /// <summary>
    /// The spawned model instance; SpawnShipModel destroys it before spawning a replacement.
    /// </summary>
    private GameObject shipObj;
    /// <summary>
    /// The flag ratio turns ability points into a percentage bonus: abilities summing to 20 give
    /// 1.2. Inventory and player ships use the player's main-ship row times that ratio. Enemies
    /// skip the ratio and scale the same row by type: Elite 0.6, SuicideBomb 1.1, others 0.85. A
    /// row value of 10 therefore gives a Normal enemy 8.5 before accelerationFactor.
    /// </summary>
    public float acceleration
    {
        get
        {
            float flagEnhanceRatio = 1.0f +
                ((MyInventoryDataManager.Instance.AbilityAcceleration + FlagManager.Instance.AbilityAcceleration) * 0.01f);
            if (invenShipData != null)
            {
                int level = (int)PlayerInfo.Instance.myData.mainShipLevel;
                // Ship level 1 maps to row 0, and a level of 0 or below also lands on row 0.
                level = Mathf.Clamp(level - 1, 0, 999);
                return ShipDataManager.Instance.mainShipData.dataArray[level].Acceleration * flagEnhanceRatio *
                 accelerationFactor;
            }
            else if (GameManager.Instance != null && this == GameManager.Instance.playerShip)
            {
                int index = (int)PlayerInfo.Instance.myData.mainShipLevel;
                index = Mathf.Clamp(index - 1, 0, 999);
                return ShipDataManager.Instance.mainShipData.dataArray[index].Acceleration * flagEnhanceRatio *
                accelerationFactor;
            }
            else
            {
                // Enemies read the player's main-ship row, so their speed follows the player's
                // progress rather than the enemy's own myLevel.
                int index = (int)PlayerInfo.Instance.myData.mainShipLevel;
                index = Mathf.Clamp(index - 1, 0, 999);
                float acceleration = ShipDataManager.Instance.mainShipData.dataArray[index].Acceleration;

                if (baseData.id == EShipType.Elite)
                {
                    acceleration *= 0.6f;
                }
                else if (baseData.id == EShipType.SuicideBomb)
                {
                    acceleration *= 1.1f;
                }
                else
                {
                    acceleration *= 0.85f;
                }
                return acceleration * accelerationFactor;
            }
        }
    }
    /// <summary>
    /// Degrees per second, because ShipRotate multiplies it by the fixed time step and feeds the
    /// result to transform.Rotate. For an inventory ship, a row rate of 90, bonusTurnSpeed 10 and
    /// abilities summing to 10 give (90 + 10) × 1.1 = 110. Enemies skip the flag ratio: Bomber gets
    /// ×1.4, Ghost ×0.9, and the rest use the row rate unchanged.
    /// </summary>
    public float turnSpeed
    {
        get
        {
            float flagEnhanceRatio = 1.0f +
                ((MyInventoryDataManager.Instance.AbilityRotation + FlagManager.Instance.AbilityRotation) * 0.01f);

            if (invenShipData != null)
            {
                int level = (int)PlayerInfo.Instance.myData.mainShipLevel;
                level = Mathf.Clamp(level - 1, 0, 999);
                return (ShipDataManager.Instance.mainShipData.dataArray[level].Rotatepersec + bonusTurnSpeed) * flagEnhanceRatio *
                turnSpeedFactor;
            }
            else if (this == GameManager.Instance.playerShip)
            {
                int index = (int)PlayerInfo.Instance.myData.mainShipLevel;
                index = Mathf.Clamp(index - 1, 0, 999);
                return ShipDataManager.Instance.mainShipData.dataArray[index].Rotatepersec * flagEnhanceRatio *
                turnSpeedFactor;
            }
            else
            {
                int index = (int)PlayerInfo.Instance.myData.mainShipLevel;
                index = Mathf.Clamp(index - 1, 0, 999);
                float turnSpeed = ShipDataManager.Instance.mainShipData.dataArray[index].Rotatepersec;
                if (baseData.id == EShipType.Bomber)
                {
                    turnSpeed *= 1.4f;
                }
                if (baseData.id == EShipType.Ghost)
                {
                    turnSpeed *= 0.9f;
                }

                return turnSpeed * turnSpeedFactor;
            }
        }
    }
    /// <summary>
    /// Inventory ships use the sheet attack for their own ship type and level, times the flag
    /// ratio, truncated to int. The player ship uses the main-ship row times the ratio and
    /// DamageFactor. Enemies use enemyAttack at myLevel times DamageFactor, and for Elite and Ghost
    /// that value is replaced by a figure derived from cannon output.
    /// </summary>
    public int Damage
    {
        get
        {
            float flagEnhanceRatio = 1.0f +
                ((MyInventoryDataManager.Instance.AbilityAttack + FlagManager.Instance.AbilityAttack) * 0.01f);
            if (invenShipData != null)
            {
                int shipLevel = PlayerInfo.Instance.GetShipLevel(invenShipData.shipType);
                return (int)(ShipDataManager.Instance.GetShipSheetData(invenShipData.shipType, shipLevel).attack * flagEnhanceRatio);
            }
            else if (this == GameManager.Instance.playerShip)
            {
                int index = (int)PlayerInfo.Instance.myData.mainShipLevel;
                index = Mathf.Clamp(index - 1, 0, 999);
                int attack = (int)(ShipDataManager.Instance.mainShipData.dataArray[index].Attack * flagEnhanceRatio * DamageFactor);
                // A flat bonus added after truncation, so neither the flag ratio nor DamageFactor
                // scales it.
                if (MyInventoryDataManager.Instance.GetMySailorData(ESailor.boatswain_s_inappp).isHave)
                {
                    attack += 150;
                }
                return attack;
            }
            else
            {
                // myLevel stays 0 until SetLevel is called.
                int level = myLevel;

                int attack = (int)(ShipDataManager.Instance.GetShipSheetData(baseData.id, level).enemyAttack * DamageFactor);
                if (baseData.id == EShipType.Elite || baseData.id == EShipType.Ghost)
                {
                    int index = (int)PlayerInfo.Instance.myData.mainShipLevel;
                    index = Mathf.Clamp(level - 1, 0, 999);
                    // The row comes from the enemy's level here: myLevel 250 reads row 249.
                    MainShipDataData mainShipData = ShipDataManager.Instance.mainShipData.dataArray[index];
                    // The main-ship tier is myLevel / 100 + 1, clamped to 1..10. For example,
                    // myLevel 250 gives tier 3.
                    EShipMain shipMain = (EShipMain)Mathf.Clamp((myLevel / 100) + 1, 1, 10);
                    ShipMainData shipMainData = ShipDataManager.Instance.GetMainData(shipMain);
                    // Cannon output per cooldown: with Attack 100, 4 cannons and a cooldown of 2,
                    // the result is 200.
                    int gunAttack = (int)((mainShipData.Attack * shipMainData.cannonCount) / mainShipData.Firecooltime);
                    if (baseData.id == EShipType.Elite)
                    {
                        // This tier uses the same expression as shipMain, so cannonCount equals
                        // the one used in gunAttack.
                        EShipMain playerShipMain = (EShipMain)Mathf.Clamp((myLevel / 100) + 1, 1, 10);
                        ShipMainData playerShipMainData = ShipDataManager.Instance.GetMainData(playerShipMain);
                        // Continuing the example, 200 × 2.5 / 4 × 6 = 750.
                        attack = (int)((((gunAttack * 2.5f) / playerShipMainData.cannonCount) * 6));
                    }
                    else if (baseData.id == EShipType.Ghost)
                    {
                        // Continuing the example, 200 / 4 × 6 = 300.
                        attack = (int)((gunAttack / 4f) * 6);
                    }
                }
                return attack;
            }

        }

    }

    /// <summary>
    /// Assigned in Awake, where a Health component is added if none exists, so it is non-null
    /// afterwards.
    /// </summary>
    public Health myHealth { get; private set; }
    /// <summary>
    /// Set to true only by Die, which blocks further acceleration and turning.
    /// </summary>
    public bool IsDie { get; private set; }
    public int myLevel { get; private set; }
    /// <summary>
    /// Every assignment, null included, calls AddSubShip on the inventory manager.
    /// </summary>
    public MyShipInventory InvenShipData
    {
        get { return invenShipData; }
        set
        {
            invenShipData = value;
            MyInventoryDataManager.Instance.AddSubShip(this);
        }
    }

    /// <summary>
    /// Virtual so subclasses can extend it; anything they add that needs these caches must run
    /// after the base call.
    /// </summary>
    protected virtual void Awake()
    {
        IsDie = false;
        rigidbody = GetComponent<Rigidbody>();
        transform = GetComponent<Transform>();
        modelTrans = transform.Find("Model");
        targetFinder = GetComponentInChildren<TargetFinder>();
        myHealth = GetComponent<Health>();
        // Acceleration uses ForceMode.Acceleration, which ignores mass, so the mass of 1000 mainly
        // matters in collisions with other bodies.
        rigidbody.angularDrag = 0.2f;
        rigidbody.drag = 0.8f;
        rigidbody.mass = 1000f;
        // Keeps the ship on its water plane and stops collisions from spinning it; heading changes
        // come only from transform.Rotate in ShipRotate.
        rigidbody.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotationZ |
            RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
        enemyLayer = LayerMask.NameToLayer("Enemy");
        enemyProjectileLayer = LayerMask.NameToLayer("EnemyProjectile");
        playerLayer = LayerMask.NameToLayer("Player");
        playerProjectileLayer = LayerMask.NameToLayer("PlayerProjectile");

        if (myHealth == null)
        {
            myHealth = gameObject.AddComponent<Health>();
        }

        // Every HP change repaints the bar, and reaching death runs Die.
        myHealth.AddHealAction(HpBarRefresh);
        myHealth.AddHitAction(HpBarRefresh);
        myHealth.AddHpSetAction(HpBarRefresh);
        myHealth.AddDieAction(Die);
    }
    /// <summary>
    /// Requires Awake to have run, since it uses modelTrans, targetFinder and the cached layer ids.
    /// It should run before Start so that myType is set when the health bar is chosen.
    /// </summary>
    public void SpawnShipModel(GameObject obj, ELayerType type)
    {
        if (shipObj != null)
        {
            Destroy(shipObj);
        }

        shipObj = Instantiate(obj, modelTrans);
        Transform shipTrans = shipObj.transform;
        shipTrans.localPosition = Vector3.zero;
        shipTrans.localRotation = Quaternion.identity;
        myType = type;
        switch (myType)
        {
            case ELayerType.Enemy:
                // SetLayer relabels the whole hierarchy; the TargetFinder layer is assigned
                // afterward so that it overrides this.
                SetLayer(enemyLayer, "Enemy");
                targetFinder.gameObject.layer = enemyProjectileLayer;
                break;
            case ELayerType.Player:
                SetLayer(playerLayer, "Player");
                targetFinder.gameObject.layer = playerProjectileLayer;
                int flagId = (int)PlayerInfo.Instance.myData.selectedFlagId;
                FlagInfo info;
                // The flag material is applied only when the selected flag id resolves; otherwise
                // the flags keep their current look.
                if (FlagManager.Instance.GetFlagInfo(flagId, out info))
                {
                    Flag[] flags = GetComponentsInChildren<Flag>();
                    foreach (var flag in flags)
                    {
                        flag.SetFlag(info.flagMaterial);
                    }
                }
                break;
            default:
                break;
        }

        // Only the new model's weapons are collected, and each gets a back-reference to this ship
        // and its side.
        weaponList = shipObj.GetComponentsInChildren<WeaponBase>().ToList();

        foreach (var weapon in weaponList)
        {
            weapon.myShip = this;
            weapon.SetLayer(myType);
        }
        // Resets the wave particle's tag and layer, which SetLayer may have overwritten if the
        // particle sits under this ship.
        if (seaWaveParticle)
        {
            seaWaveParticle.tag = "Untagged";
            seaWaveParticle.layer = LayerMask.NameToLayer("Default");
        }

        SpriteRenderer[] arrows = GetComponentsInChildren<SpriteRenderer>();
        if (arrows.Length > 0)
        {
            foreach (var arrow in arrows)
            {
                // Every sprite except the one named "AutoDrive Arrow" moves to the MiniMap layer
                // and takes the side colour; the auto-drive arrow keeps the layer SetLayer gave
                // it.
                if (!arrow.gameObject.name.Equals("AutoDrive Arrow"))
                {
                    arrow.gameObject.layer = LayerMask.NameToLayer("MiniMap");
                    switch (myType)
                    {
                        case ELayerType.Enemy:
                            arrow.color = myColor.GetColor(255, 71, 71, 255);
                            break;
                        case ELayerType.Player:
                            arrow.color = Color.white;
                            break;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Normal ships get the bar variant created with true, Ghost ships get none, and all other
    /// types get the false variant. The bar starts at the current HP ratio.
    /// </summary>
    private void Start()
    {
        if (hpBar == null)
        {
            if (baseData.id == EShipType.Normal)
            {
                hpBar = HpBarManager.Instance.Generate(myType, true);
            }
            else if (baseData.id != EShipType.Ghost)
            {
                hpBar = HpBarManager.Instance.Generate(myType, false);
            }
            if (hpBar != null)
            {
                hpBar.SetGauge(myHealth.HpRatio);
            }
        }
    }
    void HpBarRefresh()
    {
        if (hpBar)
        {
            hpBar.SetGauge(myHealth.HpRatio);
        }
    }
    public void SetBaseData(ShipBaseData data)
    {
        baseData = data;
    }
    /// <summary>
    /// HP is applied only when the sheet returns a row whose level matches the requested one. Elite
    /// ships get an effect, a 1.7× model and 1.8× HP; Bomber ships get the effect and 1.8× HP;
    /// Ghost ships get 1.2× HP. Sheet health 1000 with a factor of 1.5 gives an Elite 2700. Ships
    /// on the player layer take sheet health unscaled, and other enemies use enemyHealth times the
    /// factor. Calling this again on an Elite or Bomber adds another effect instance.
    /// </summary>
    public void SetLevel(int level)
    {
        myLevel = level;

        SheetData shipData = ShipDataManager.Instance.GetShipSheetData(baseData.id, myLevel);
        if (shipData.level == myLevel)
        {
            float healthRatio = EnemySpawnManager.Instance.EnemyHealthFactor;
            if (baseData.id == EShipType.Elite)
            {
                Transform particleTrans = Instantiate(Resources.Load<GameObject>("Prefabs/EliteEnemyParticle")
                    , transform).transform;
                particleTrans.localScale = Vector3.one * 7;
                particleTrans.localPosition = new Vector3(0, 0.5f, 0);
                particleTrans.localRotation = Quaternion.Euler(-90, 0, 0);
                modelTrans.localScale = Vector3.one * 1.7f;
                myHealth.SetHealthPoint((int)(shipData.health * 1.8f * healthRatio));
            }
            else if (baseData.id == EShipType.Bomber)
            {
                Transform particleTrans = Instantiate(Resources.Load<GameObject>("Prefabs/EliteEnemyParticle")
                    , transform).transform;
                particleTrans.localScale = Vector3.one * 7;
                particleTrans.localPosition = new Vector3(0, 0.5f, 0);
                particleTrans.localRotation = Quaternion.Euler(-90, 0, 0);
                myHealth.SetHealthPoint((int)(shipData.health * 1.8f * healthRatio));
            }
            else if (baseData.id == EShipType.Ghost)
            {
                myHealth.SetHealthPoint((int)(shipData.health * 1.2f * healthRatio));
            }
            else if (gameObject.layer == playerLayer)
            {
                myHealth.SetHealthPoint(shipData.health);
            }
            else
            {
                myHealth.SetHealthPoint((int)(shipData.enemyHealth * healthRatio));
            }

        }
    }

    /// <summary>
    /// Order per step: turn, then retarget the weapons, then clamp the position.
    /// </summary>
    private void FixedUpdate()
    {
        ShipRotate();
        TargetCheck();
        if (!isBoundaryNoUse)
        {
            Boundary();
        }
    }

    /// <summary>
    /// Runs after movement so the bar tracks this frame's position, offset one unit down in world
    /// Y.
    /// </summary>
    private void LateUpdate()
    {
        if (hpBar)
        {
            hpBar.SetPosition(transform.position + new Vector3(0, -1.0f, 0));
        }

    }
    private void OnEnable()
    {
        if (hpBar)
        {
            hpBar.gameObject.SetActive(true);
        }
    }
    private void OnDisable()
    {
        if (hpBar)
        {
            hpBar.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// GetComponentsInChildren includes this object but by default skips inactive children. Only
    /// the Transform of the first Eagle found is skipped; that Eagle's own children are still
    /// relabelled.
    /// </summary>
    public void SetLayer(int layerId, string tagName)
    {
        Transform[] trans = transform.GetComponentsInChildren<Transform>();
        Eagle eagle = GetComponentInChildren<Eagle>();
        foreach (var tran in trans)
        {
            if (eagle != null && eagle.transform == tran)
                continue;
            tran.gameObject.layer = layerId;
            tran.gameObject.tag = tagName;
        }
    }
    /// <summary>
    /// Expected in the same degree convention that myMathf.GetAngleForward returns.
    /// </summary>
    public void SetTargetAngle(float target)
    {
        targetAngle = target;
    }
    /// <summary>
    /// Adds one step of mass-independent force along the ship's facing, so callers must call it
    /// each physics step to keep moving; it does nothing while dead or held.
    /// </summary>
    public void Acceleration(float speed)
    {
        if (IsDie)
        {
            return;
        }
        if (isHolding)
        {
            return;
        }
        rigidbody.AddForce(transform.forward * speed, ForceMode.Acceleration);
    }
    /// <summary>
    /// Passes the state to every weapon on the current model.
    /// </summary>
    public void SetState(ShipState state)
    {
        foreach (var weapon in weaponList)
        {
            weapon.SetState(state);
        }
    }
    /// <summary>
    /// Clamps X and Z to the world rectangle inset by 7 units; a minX of -100 gives -93. The
    /// position is set directly, so velocity into the edge is not cancelled.
    /// </summary>
    private void Boundary()
    {
        float clampBorder = 7;
        float mx = Mathf.Clamp(transform.position.x, GameManager.Instance.worldManager.minX + clampBorder,
        GameManager.Instance.worldManager.maxX - clampBorder);
        float mz = Mathf.Clamp(transform.position.z, GameManager.Instance.worldManager.minZ + clampBorder,
        GameManager.Instance.worldManager.maxZ - clampBorder);
        Vector3 pos = transform.position;
        pos.x = mx;
        pos.z = mz;
        transform.position = pos;
    }
    /// <summary>
    /// For each weapon, this scans the TargetFinder set. A target whose ship type is in orderList
    /// wins at once and ends the scan. Otherwise the closest target that the weapon accepts is
    /// kept. HashSet order is unspecified, so among several priority targets the chosen one is
    /// arbitrary. When nothing qualifies, SetTarget is not called and the weapon keeps its previous
    /// target.
    /// </summary>
    private void TargetCheck()
    {
        if (targetFinder == null)
        {
            return;
        }

        HashSet<Health> targetHashSet = targetFinder.HealthHashSet;
        if (targetHashSet.Count > 0)
        {
            for (int j = 0; j < weaponList.Count; j++)
            {
                float minDistance = float.PositiveInfinity;
                Health target = null;
                foreach (var item in targetHashSet)
                {
                    // Destroyed Unity objects compare equal to null, so removed ships are skipped.
                    if (item == null)
                        continue;

                    bool isSpecialShip = false;
                    for (int i = 0; i < orderList.Length; i++)
                    {
                        if (item.myShip != null && orderList[i] == item.myShip.baseData.id)
                        {
                            target = item;
                            isSpecialShip = true;
                            break;
                        }
                    }
                    if (isSpecialShip)
                        break;

                    Vector3 difVec = weaponList[j].transform.position - item.transform.position;
                    // Squared distance keeps the same ordering without a square root.
                    float distance = difVec.sqrMagnitude;
                    if (minDistance > distance)
                    {
                        // IsTargetPosible is asked only about candidates that are closer than the
                        // current best.
                        if (weaponList[j].IsTargetPosible(item.transform))
                        {
                            minDistance = distance;
                            target = item;
                        }
                    }
                }
                if (target != null)
                {
                    weaponList[j].SetTarget(target);
                }

            }
        }
    }
    /// <summary>
    /// Turns only while moving or in rotate mode, and only when not held, not dead and with a
    /// heading set; otherwise the model's bank is eased back to level.
    /// </summary>
    private void ShipRotate()
    {
        if (isHolding)
        {
            return;
        }

        if (rigidbody.velocity.sqrMagnitude > 0 || isRotateMode)
        {
            if (IsDie)
            {
                return;
            }

            if (targetAngle != -999)
            {
                //현재 자신의 각도
                float curAngle = myMathf.GetAngleForward(transform.forward);
                // curAngle -> 시계방향이 +  , 반시계가 -

                float angle = curAngle - targetAngle;
                //현재 각도 - + 넣을 경우
                // angle = 0 ~ 180 우측으로 회전
                //angle = 0 ~ -180  좌측으로 회전
                bool isRight = false;

                // angle in [0, 180) or at or below -180 means isRight is true; angle in (-180, 0]
                // means false; 180 and above means false. A current heading of 170 and a target of
                // -170 give 340, so isRight is false.
                if (angle >= 0 && angle < 180)
                {
                    isRight = true;
                }
                else if (angle <= 0 && angle > -180)
                {
                    isRight = false;
                }
                else if (angle <= -180)
                {
                    isRight = true;
                }
                else
                {
                    isRight = false;
                }

                // Within ±2 degrees of the target, the bank is eased out; otherwise the model
                // banks toward the turn side.
                if (angle < 2 + Mathf.Epsilon && angle > -2 - Mathf.Epsilon)
                {
                    ComebackZAngle();
                }
                else
                {
                    RotateZAngle(isRight);
                }




                //회전할 각도 구하기
                float turnRotation = turnSpeed * Time.fixedDeltaTime;
                float absAngle = Mathf.Abs(angle);
                // The step is turnSpeed × the fixed time step: 90 °/s at 0.02 s gives 1.8° per
                // step. A remaining angle of 1.8° or less gets no yaw step, which leaves the
                // heading short of the target by at most one step.
                if (absAngle > turnRotation)
                {
                    transform.Rotate(0, isRight ? turnRotation : -turnRotation, 0);
                }
                else if (absAngle < Mathf.Epsilon && absAngle > -Mathf.Epsilon)
                {
                    transform.Rotate(0, isRight ? absAngle : -absAngle, 0);
                }
            }
            else
            {
                ComebackZAngle();
            }
        }
        else
        {
            ComebackZAngle();
        }
    }

    /// <summary>
    /// Slerp with t equal to the fixed time step moves a fixed fraction of the remaining rotation
    /// each step, about 2% at 0.02 s, so leveling slows as it nears flat.
    /// </summary>
    private void ComebackZAngle()
    {
        if (modelTrans != null)
        {
            if (modelTrans.localRotation.eulerAngles.z < -Mathf.Epsilon || modelTrans.localRotation.eulerAngles.z > Mathf.Epsilon)
            {
                modelTrans.localRotation = Quaternion.Slerp(modelTrans.localRotation, Quaternion.identity, Time.fixedDeltaTime);
            }
        }

    }
    /// <summary>
    /// The bank target is ±10 degrees about local Z. Once the model sits at that angle it is eased
    /// back toward level; otherwise it is eased toward the bank.
    /// </summary>
    private void RotateZAngle(bool isRight)
    {
        float angle = isRight ? 10f : -10f;
        if (modelTrans != null)
        {
            if (modelTrans.localRotation.eulerAngles.z > (angle - Mathf.Epsilon)
                && modelTrans.localRotation.eulerAngles.z < (angle + Mathf.Epsilon))
            {
                modelTrans.localRotation = Quaternion.Slerp(modelTrans.localRotation, Quaternion.identity, Time.fixedDeltaTime);
            }
            else
            {
                modelTrans.localRotation = Quaternion.Slerp(modelTrans.localRotation, Quaternion.Euler(0, 0, angle), Time.fixedDeltaTime);
            }
        }
    }
    /// <summary>
    /// A kinematic body ignores forces, and Acceleration and ShipRotate also return early while
    /// held.
    /// </summary>
    public void SetHolding(bool isActive)
    {
        isHolding = isActive;
        rigidbody.isKinematic = isHolding;
    }
    /// <summary>
    /// Clears the heading so ShipRotate only levels the bank. Unity also calls a method named Reset
    /// when the component is added or reset in the editor.
    /// </summary>
    public void Reset()
    {
        targetAngle = -999;
    }
    /// <summary>
    /// Wired to the Health die action in Awake. Colliders are disabled at once. The model shakes
    /// for 0.8 s, then after a 1.2 s delay sinks to world Y -15 over 2 s, and that tween's
    /// completion calls ShipDestroy with drops enabled.
    /// </summary>
    public void Die()
    {
        IsDie = true;
        rigidbody.velocity = Vector3.zero;
        Collider[] cols = GetComponentsInChildren<Collider>();
        foreach (var col in cols)
        {
            col.enabled = false;
        }

        modelTrans.DOShakePosition(0.8f, 0.6f, 50, 90, false);
        modelTrans.DOMoveY(-15, 2).SetDelay(1.2f).SetEase(Ease.Linear).OnComplete(() => ShipDestroy());
        if (hpBar)
        {
            Destroy(hpBar.gameObject);
        }

        ShipBase playerShip = GameManager.Instance.playerShip;
        // Only an enemy's death advances the first-battle tutorial; inventory and player ships do
        // not.
        if (InvenShipData == null && this != playerShip)
        {
            if (TutorialManager.Instance.IsPlaying("firstbattle"))
            {
                TutorialManager.Instance.Next();
            }
        }
    }
    /// <summary>
    /// Listeners run first, for every ship. Inventory ships are then removed from the inventory,
    /// and the player ship is only destroyed. An enemy with dropItem false is destroyed with no
    /// rewards or save. Other enemies roll their drops and save player data. Every path destroys
    /// the GameObject.
    /// </summary>
    public void ShipDestroy(bool dropItem = true)
    {
        // Die may already have destroyed the bar; Unity's bool check is false for destroyed
        // objects, so it is not destroyed twice.
        if (hpBar)
        {
            Destroy(hpBar.gameObject);
        }

        checkDelegate?.Invoke(this);
        EnemySpawnManager.Instance.RemoveEnemyList(this);
        beforeDestroyAction?.Invoke();

        ShipBase playerShip = GameManager.Instance.playerShip;
        if (InvenShipData != null)
        {
            MyInventoryDataManager.Instance.RemoveShip(InvenShipData.id);
        }
        else if (this != playerShip)
        {
            if (!dropItem)
            {
                Destroy(gameObject);
                return;
            }
            // Reward rows follow the enemy's level: myLevel 1 reads row 0.
            int index = Mathf.Clamp(myLevel - 1, 0, 999);
            EnemyRewardData data = ShipDataManager.Instance.enemyReward.dataArray[index];
            // 재화획득 아이템 추가
            long moneyCount = 0;
            long shardCount = 0;
            long kraken = 0;
            moneyCount = data.Normalgold;
            if (PlayerInfo.Instance.myData.isGetDouble)
            {
                moneyCount *= 2;
                shardCount *= 2;
                kraken *= 2;
            }

            // Chance out of 10000: a base plus a per-miss bonus times the miss counter. A base of
            // 500 and a bonus of 100 after three misses give 800, an 8% chance.
            float percent = ConstValue.rewardBoxGeneratePercent +
                PlayerInfo.Instance.myData.rewardboxBonusPercentCount * ConstValue.rewardBoxBonusPercent;
            if (baseData.id == EShipType.Elite || baseData.id == EShipType.Bomber)
            {
                // A value of 10000 makes the roll succeed in practically every case.
                percent = 10000;
            }
            if (!TutorialManager.Instance.IsHadTutorial("battlewasperfect"))
            {
                // Any roll from Random.Range(0, 10000f) is at least 0, so -1 blocks reward boxes
                // until the named tutorial has been completed.
                percent = -1;
            }
            // Elite and Bomber ships fill 10 drop slots, Normal ships 4 and every other type 1.
            // The multi-slot types halve the gold per slot by integer division, so Normalgold 101
            // gives 50 each.
            int rewardCount = 1;
            if (baseData.id == EShipType.Elite || baseData.id == EShipType.Bomber)
            {
                rewardCount = 10;
                moneyCount /= 2;
            }
            else if (baseData.id == EShipType.Normal)
            {
                rewardCount = 4;
                moneyCount /= 2;
            }
            bool generate = false;
            if (UnityEngine.Random.Range(0, 10000f) < percent)
            {
                generate = true;
            }
            for (int i = 0; i < rewardCount; i++)
            {
                // Slot 0 becomes the reward box when the roll succeeded; every other slot is a
                // gold drop.
                if (i == 0 && generate)
                {
                    RewardBox rewardBox = null;
                    if (GameManager.Instance.GenerateRewardBox(transform.position, out rewardBox))
                    {
                        ERewardBox type = ERewardBox.BRONZE;
                        // The roll is over 0 to 10,000,000 and is compared against cumulative
                        // black, gold and silver chances, with bronze as the remainder. Example
                        // chances of 1000, 5000 and 20000 with a roll of 3000 give gold.
                        float rand = UnityEngine.Random.Range(0, 10000f * 1000);
                        if (baseData.id == EShipType.Elite || baseData.id == EShipType.Bomber)
                        {
                            // Each tier's chance grows linearly with the player's main-ship level.
                            float silverPercent = ConstValue.rewardBoxEliteSilverPercent +
                                (int)PlayerInfo.Instance.myData.mainShipLevel *
                                ConstValue.rewardBoxEliteSilverBonusPercent;
                            float goldPercent = ConstValue.rewardBoxEliteGoldPercent +
                                (int)PlayerInfo.Instance.myData.mainShipLevel *
                                ConstValue.rewardBoxEliteGoldBonusPercent;
                            float blackPercent = ConstValue.rewardBoxEliteBlackPercent +
                                (int)PlayerInfo.Instance.myData.mainShipLevel *
                                ConstValue.rewardBoxEliteBlackBonusPercent;
                            if (rand <= blackPercent)
                            {
                                type = ERewardBox.BLACK;
                            }
                            else if (rand <= blackPercent + goldPercent)
                            {
                                type = ERewardBox.GOLD;
                            }
                            else if (rand <= blackPercent + goldPercent + silverPercent)
                            {
                                type = ERewardBox.SILVER;
                            }
                            else
                            {
                                type = ERewardBox.BRONZE;
                            }
                        }
                        else
                        {
                            float silverPercent = ConstValue.rewardBoxSilverPercent +
                                (int)PlayerInfo.Instance.myData.mainShipLevel *
                                ConstValue.rewardBoxSilverBonusPercent;
                            float goldPercent = ConstValue.rewardBoxGoldPercent +
                                (int)PlayerInfo.Instance.myData.mainShipLevel *
                                ConstValue.rewardBoxGoldBonusPercent;
                            float blackPercent = ConstValue.rewardBoxBlackPercent +
                                (int)PlayerInfo.Instance.myData.mainShipLevel *
                                ConstValue.rewardBoxBlackBonusPercent;
                            if (rand <= blackPercent)
                            {
                                type = ERewardBox.BLACK;
                            }
                            else if (rand <= blackPercent + goldPercent)
                            {
                                type = ERewardBox.GOLD;
                            }
                            else if (rand <= blackPercent + goldPercent + silverPercent)
                            {
                                type = ERewardBox.SILVER;
                            }
                            else
                            {
                                type = ERewardBox.BRONZE;
                            }
                        }
                        rewardBox.SetRewardBox(type, myLevel);
                    }
                    // The miss counter resets whenever the roll succeeds, even if
                    // GenerateRewardBox fails to create a box.
                    PlayerInfo.Instance.myData.rewardboxBonusPercentCount = 0;
                }
                else
                {
                    Vector3 dropPos = transform.position;
                    if (i != 0)
                    {
                        // Extra slots scatter 3 to 15 units in a random horizontal direction; slot
                        // 0 drops at the ship.
                        Vector3 random = new Vector3(UnityEngine.Random.Range(-1f, 1f), 0, UnityEngine.Random.Range(-1f, 1f));
                        dropPos += random.normalized * UnityEngine.Random.Range(3f, 15f);
                    }
                    // Drops sit at Y 0, whatever height the ship model has sunk to.
                    dropPos.y = 0;
                    RootBox rootBox = null;
                    if (GameManager.Instance.GenerateRootBox(dropPos, out rootBox))
                    {
                        rootBox.AddReward(new Reward(EMonenyType.gold, moneyCount));
                    }
                }
            }
            // The counter grows by one for each enemy drop roll that fails, raising the next box
            // chance.
            if (!generate)
            {
                PlayerInfo.Instance.myData.rewardboxBonusPercentCount++;
            }
            // Saves after every enemy payout, so the counter and any reset persist.
            PlayerInfo.Instance.SaveData();

            // Killing the last spawned enemy after the second-battle tutorial starts the one whose
            // completion also enables the box roll above.
            if (EnemySpawnManager.Instance.spawnEnemyList.Count <= 0 && TutorialManager.Instance.IsHadTutorial("secondbattle"))
            {
                TutorialManager.Instance.StartTutorial("battlewasperfect");
            }
        }

        Destroy(gameObject);
    }
    private bool IsUniqueShip(EShipType type)
    {
        bool isUnique = false;

        if (type == EShipType.Repair)
        {
            isUnique = true;
        }
        if (type == EShipType.Multi)
        {
            isUnique = true;
        }
        if (type == EShipType.Harpoon)
        {
            isUnique = true;
        }
        if (type == EShipType.Guide)
        {
            isUnique = true;
        }
        if (type == EShipType.Gas)
        {
            isUnique = true;
        }

        return isUnique;
    }
    private bool IsNormalShip(EShipType type)
    {
        bool isNormal = false;

        if (type == EShipType.Cannon)
        {
            isNormal = true;
        }
        if (type == EShipType.Normal)
        {
            isNormal = true;
        }
        if (type == EShipType.Rapid)
        {
            isNormal = true;
        }
        if (type == EShipType.SuicideBomb)
        {
            isNormal = true;
        }
        if (type == EShipType.Fishing)
        {
            isNormal = true;
        }

        return isNormal;
    }

    /// <summary>
    /// A multicast hook run in ShipDestroy after the enemy-list removal and before rewards; leaving
    /// it null is allowed.
    /// </summary>
    public Action beforeDestroyAction;
}
