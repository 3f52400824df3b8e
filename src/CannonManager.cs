/*
 * Aims and fires a set of child Cannon components at a target within limitAngleH degrees either
 * side of forward and within range. In combat mode, LookAtTarget runs each frame and leads a
 * moving ship target by one second of its velocity. It turns every cannon to the capped angle and
 * calls Fire, which recomputes coolTime and starts FireCoroutine to shoot the cannons in turn.
 * LateUpdate then counts coolTimeTotal up to coolTime, feeding the fraction to the optional range
 * UI, before the next shot.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using DG.Tweening;

public class CannonManager : WeaponBase
{
    [SerializeField]
    private float limitAngleH;


    private float coolTime = 2f;
    private float coolTimeTotal;
    private Cannon[] myCannons;


    [SerializeField]
    private bool isAnotherPoolName;
    [SerializeField]
    private string poolName = "";

    private float range = ConstValue.CannonRange;

    private bool isFireReady = true;
    private UI_FireRange myFireRange;

    protected override void Awake()
    {
        base.Awake();
        // Collected in Awake so that Start, which runs later, can apply the pool-name override to
        // these same cannons.
        myCannons = GetComponentsInChildren<Cannon>();
    }
    private void Start()
    {
        if (isAnotherPoolName)
        {
            foreach (Cannon c in myCannons)
            {
                c.SetPoolName(poolName);
            }
        }

        if (myShip == null)
            myShip = GetComponentInParent<ShipBase>();
        if (myShip == null)
            return;
        // Only a main ship that is also the game's player ship reads its cooldown from the
        // main-ship table, indexed by level minus one, so level 1 reads entry 0.
        if (myShip.baseData.id == EShipType.Main && GameManager.Instance != null && GameManager.Instance.playerShip == myShip)
        {
            int shipLevel = (int)PlayerInfo.Instance.myData.mainShipLevel;
            //1랩부터 대응
            shipLevel = Mathf.Clamp(shipLevel - 1, 0, 999);
            coolTime = ShipDataManager.Instance.mainShipData.dataArray[shipLevel].Firecooltime;
        }
        else
        {
            var data = ShipDataManager.Instance.GetShipSheetData(myShip.baseData.id, myShip.myLevel);
            coolTime = data.fireCoolTime;
        }
        isFireReady = true;
        coolTimeTotal = coolTime;
    }

    /// <summary>
    /// Replaces any existing range display with one loaded from Resources. The UI receives
    /// limitAngleH doubled because the field is the half-angle on each side, and a cooldown
    /// fraction of 1. If the prefab is missing, nothing is shown.
    /// </summary>
    public void GenerateFireRange()
    {
        if (myFireRange != null)
        {
            Destroy(myFireRange.gameObject);
        }

        GameObject prefab = Resources.Load<GameObject>("Prefabs/FireRangeCanvas");
        if (prefab != null)
        {
            GameObject rangeObj = Instantiate(prefab);
            myFireRange = rangeObj.GetComponent<UI_FireRange>();
            myFireRange.SetTargetTransform(transform);
            myFireRange.SetRange(range);
            myFireRange.SetAngle(limitAngleH * 2);
            myFireRange.SetCoolTime(1);
        }
    }
    private void OnDestroy()
    {
        if (myFireRange != null)
        {
            Destroy(myFireRange.gameObject);
        }
    }

    protected override void CombatMode()
    {
        StartCoroutine("LookAtTarget");
    }
    protected override void FollowMode()
    {
        StopCoroutine("LookAtTarget");
    }
    public override bool IsTargetPosible(Transform target)
    {
        // Only horizontal direction counts. With limitAngleH at 0 no target is accepted, and the
        // strict test rejects a target exactly at the limit.
        bool ret = false;
        Vector3 lookVec = (target.position - transform.position);
        Vector3 myForward = transform.forward;

        myForward.y = 0;
        myForward.Normalize();
        lookVec.y = 0;
        float angle = Vector3.Angle(myForward, lookVec.normalized);
        if (limitAngleH != 0 && angle < limitAngleH)
        {
            ret = true;
        }
        return ret;
    }

    private void LateUpdate()
    {
        if (isFireReady)
            return;
        coolTimeTotal += Time.deltaTime;
        // Example: with coolTime 2 and 0.5 seconds elapsed, the UI shows 0.25.
        float coolTimeScale = Mathf.Clamp01(coolTimeTotal / coolTime);

        if (myFireRange)
        {
            myFireRange.SetCoolTime(coolTimeScale);
        }

        if (coolTimeTotal >= coolTime)
        {
            isFireReady = true;
        }
    }
    public override void Fire()
    {
        if (myShip.IsDie)
        {
            return;
        }
        // Cool time percentage reduction, e.g. inventory 20 and flag 5 give a factor of 0.75.
        float scale = (100f - MyInventoryDataManager.Instance.AbilityCoolTime - FlagManager.Instance.AbilityCoolTime) * 0.01f;
        // The reduced cooldown applies to the player's main ship and to ships with inventory data.
        // Other Elite, Bomber and Ghost ships use a flat 6 seconds, and the rest use their sheet
        // value unreduced. The new value governs only the wait after this shot, since LookAtTarget
        // zeroes coolTimeTotal after Fire returns.
        if (myShip.baseData.id == EShipType.Main && GameManager.Instance != null && GameManager.Instance.playerShip == myShip)
        {
            int shipLevel = (int)PlayerInfo.Instance.myData.mainShipLevel;
            //1랩부터 대응
            shipLevel = Mathf.Clamp(shipLevel - 1, 0, 999);
            coolTime = ShipDataManager.Instance.mainShipData.dataArray[shipLevel].Firecooltime * scale;
        }
        else
        {
            if (myShip.InvenShipData != null)
            {
                int shipLevel = PlayerInfo.Instance.GetShipLevel(myShip.baseData.id);
                var data = ShipDataManager.Instance.GetShipSheetData(myShip.baseData.id, shipLevel);
                coolTime = data.fireCoolTime * scale;
            }
            else
            {
                if (myShip.baseData.id == EShipType.Elite || myShip.baseData.id == EShipType.Bomber || myShip.baseData.id == EShipType.Ghost)
                {
                    coolTime = 6;
                }
                else
                {
                    var data = ShipDataManager.Instance.GetShipSheetData(myShip.baseData.id, myShip.myLevel);
                    coolTime = data.fireCoolTime;
                }
            }
        }
        StartCoroutine(FireCoroutine());
    }
    IEnumerator FireCoroutine()
    {
        float targetDistance = (transform.position - targetEnemy.transform.position).magnitude;
        // InverseLerp clamps the ratio to 0 at distance 2 and to 1 at CannonRange, then 0.05 is
        // added. At distance 2 the force is Lerp(10, 32, 0.05) = 11.1; at or beyond range, Lerp
        // clamps 1.05 to 1, giving 32.
        float fireRatio = Mathf.InverseLerp(2, ConstValue.CannonRange, targetDistance) + 0.05f;
        string soundEffName = "ship_cannon_";
        int cannonCount = 1;
        if (myShip.InvenShipData != null)
        {
            // Ships use 100-level tiers clamped to 1..10; the cannon count is clamped to 1..3 to
            // pick the sound effect.
            EShipSub shipEnumLevel = (EShipSub)Mathf.Clamp(PlayerInfo.Instance.GetShipLevel(myShip.InvenShipData.shipType) / 100 + 1, 1, 10);
            cannonCount = Mathf.Clamp(ShipDataManager.Instance.GetSubShipData(myShip.InvenShipData.shipType, shipEnumLevel).cannonCount, 1, 3);
        }
        else if (myShip == GameManager.Instance.playerShip)
        {
            EShipMain shipEnumLevel = (EShipMain)Mathf.Clamp((int)PlayerInfo.Instance.myData.mainShipLevel / 100 + 1, 1, 10);
            cannonCount = Mathf.Clamp(ShipDataManager.Instance.GetMainData(shipEnumLevel).cannonCount, 1, 3);
        }
        else
        {
            int level = myShip.myLevel;
            // Enemy ships of these kinds read the main table at their own 100-level tier, so level
            // 250 gives tier 3. All other ships read the sub-ship table.
            if(myShip.baseData.id == EShipType.Main ||
                myShip.baseData.id == EShipType.Elite ||
                myShip.baseData.id == EShipType.Bomber ||
                myShip.baseData.id == EShipType.Ghost)
            {
                EShipMain shipEnumLevel = (EShipMain)Mathf.Clamp(level / 100 + 1, 1, 10);
                cannonCount = Mathf.Clamp(ShipDataManager.Instance.GetMainData(shipEnumLevel).cannonCount, 1, 3);
            }
            else
            {

                EShipSub shipEnumLevel = (EShipSub)Mathf.Clamp(level / 100 + 1, 1, 10);
                cannonCount = Mathf.Clamp(ShipDataManager.Instance.GetSubShipData(myShip.baseData.id, shipEnumLevel).cannonCount, 1, 3);
            }
        }
        AudioManager.Instance.PlaySFX(soundEffName + cannonCount.ToString());

        float forcePower = Mathf.Lerp(10, 32f, fireRatio);
        // The volley is spread over 0.4 seconds, so four cannons fire 0.1 seconds apart, from the
        // last in the array to the first.
        var interval = 0.4f / myCannons.Length;
        for (int i = myCannons.Length - 1; i >= 0; i--)
        {
            // Each cannon gets the ship model's current roll as its pitch offset, mirrored by this
            // manager's side, along with the ship's current damage. Both are read at the moment
            // that cannon fires.
            float val = myShip.modelTrans.localRotation.eulerAngles.z;
            float resultAngle = transform.localRotation.y < 0 ? -val : val;
            myCannons[i].damage = myShip.Damage;
            myCannons[i].Fire(resultAngle, myType, forcePower);
            yield return new WaitForSeconds(interval);
        }
    }
    IEnumerator LookAtTarget()
    {
        while (true)
        {
            if (targetEnemy == null)
                yield return null;
            else if (targetEnemy.myShip != null && targetEnemy.myShip.IsDie)
                yield return null;
            else
            {
                Vector3 targetPivot = targetEnemy.transform.position - myShip.transform.position;
                float distance = targetPivot.magnitude;
                targetPivot.y = 0;
                targetPivot.Normalize();
                Vector3 shipForward = transform.forward;
                shipForward.y = 0;
                shipForward.Normalize();
                // The dot product of the two flattened unit vectors is the cosine of the angle
                // between them. Clamping keeps Acos safe from rounding just outside -1..1.
                float angle = Mathf.Clamp(Vector3.Dot(shipForward, targetPivot), -1, 1);
                // 뒤에 있으면 건너 뜀.
                if (angle < 0)
                {
                    yield return null;
                    continue;
                }
                // A positive y in the cross product means the target is to the right in Unity's
                // left-handed axes; this later sets the sign of the cannon angle.
                bool isRight = Vector3.Cross(transform.forward, targetPivot).y > 0;
                angle = Mathf.Acos(angle) * Mathf.Rad2Deg;

                if (angle < limitAngleH && distance <= range && isFireReady)
                {
                    // 적선의 이동경로 계산값 추가.
                    // A target that is no ship (a boss, a tentacle) is aimed at where it stands.
                    Vector3 targetVelocity = targetEnemy.myShip != null ? targetEnemy.myShip.rigidbody.velocity : Vector3.zero;
                    Vector3 targetMoveNormal = targetVelocity.normalized;
                    float targetSpeed = targetVelocity.magnitude;

                    // The aim point is the target's position plus one second of its velocity. The
                    // behind check and side test are then repeated for that point.
                    targetPivot = targetEnemy.transform.position + (targetMoveNormal * targetSpeed) * 1 - myShip.transform.position;
                    distance = targetPivot.magnitude;
                    targetPivot.y = 0;
                    targetPivot.Normalize();
                    shipForward = transform.forward;
                    shipForward.y = 0;
                    shipForward.Normalize();
                    angle = Mathf.Clamp(Vector3.Dot(shipForward, targetPivot), -1, 1);
                    // 뒤에 있으면 건너 뜀.
                    if (angle < 0)
                    {
                        yield return null;
                        continue;
                    }
                    isRight = Vector3.Cross(transform.forward, targetPivot).y > 0;
                    angle = Mathf.Acos(angle) * Mathf.Rad2Deg;
                    // The angle is capped at the arc's edge. A lead point 50 degrees off with
                    // limitAngleH 40 turns the cannons to 40, or to -40 on the left.
                    if (limitAngleH != 0)
                    {
                        angle = Mathf.Min(limitAngleH, angle);
                    }
                    if (!isRight)
                    {
                        angle *= -1;
                    }
                    // 파이어
                    foreach (Cannon c in myCannons)
                    {
                        c.SetAngle(angle);
                    }
                    Fire();
                    isFireReady = false;
                    coolTimeTotal = 0;
                }
                yield return null;
            }
        }
    }
}
