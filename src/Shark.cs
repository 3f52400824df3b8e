/*
 * Runs the shark boss as a loop. It roams through random points around its spawn, dives and dashes
 * at the player, then leaps at the player and resurfaces to roam again. Roam, DashRoutine and
 * JumpAttack only set targetAngle and add forces. SharkRotate, called from FixedUpdate, turns the
 * body toward targetAngle and drives the turn animation. Both attack patterns receive
 * IsOnTheWater, which is false from the dive until resurfacing ends. Start records the spawn,
 * begins roaming and derives all damage and health values from ship data at the boss level.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class Shark : Boss
{
    Animator anim;

    [SerializeField]
    Transform modelTrans;
    [SerializeField]
    Transform mouseFirePivot;
    [SerializeField]
    GameObject dashWarningObj;

    [SerializeField]
    List<Vector3> roamPosList = new List<Vector3>();

    [SerializeField]
    GameObject warnCircleObj;

    [SerializeField]
    GameObject mouseSrc;

    Vector3 spawnPos;
    const float MAX_ROAMDISTANCE = 70f;

    [SerializeField]
    Collider myCol;

    float speedPower = 10f;
    float turnSpeed = 45f;
    /// <summary>
    /// The value -999 means no target: SharkRotate then neither turns the body nor plays a turn
    /// animation.
    /// </summary>
    float targetAngle = -999f;

    public bool isOnTheWater = true;

    SharkCannon myCannon;
    [SerializeField]
    Hit hitFin;
    [SerializeField]
    Hit hitJump;

    int cannonDamage;
    int teethDamage;
    int dashDamage;
    int jumpDamage;

    /// <summary>
    /// Health given to each spawned tooth projectile; it is set in DataCalculation.
    /// </summary>
    int teethHealth;

    bool IsOnTheWater()
    {
        return isOnTheWater;
    }

    protected override void Awake()
    {
        base.Awake();

        anim = GetComponentInChildren<Animator>();
        dashWarningObj.SetActive(false);

        myCannon = GetComponentInChildren<SharkCannon>();

        // Jump hits shove the struck ship away in PushJumpHit.
        hitJump.hitAction += PushJumpHit;

        AddPattern(10f,
            300f,
            ShootCannon,
            0f,
            IsOnTheWater);

        AddPattern(30f,
            300f,
            ShootMouse,
            5f,
            IsOnTheWater);
    }

    void DataCalculation()
    {
        // Example: bossLevel 250 reads data row 249 and ship type 250/100+1 = 3. The type is
        // clamped to 1 through 10.
        int level = Mathf.Clamp(status.bossLevel - 1, 0, 999);

        var mShipType = (EShipMain)Mathf.Clamp((status.bossLevel / 100) + 1, 1, 10);

        MainShipDataData mainData = ShipDataManager.Instance.mainShipData.dataArray[level];
        ShipMainData mainShipData = ShipDataManager.Instance.GetMainData(mShipType);

        int shipPower = mainData.Attack * mainShipData.cannonCount;

        var manualAttackDamage = (int)(shipPower / mainData.Firecooltime);

        // Attack damage scales with that row's Health. With Health 1000, the cannon deals 100, the
        // teeth and the dash 125 each, and the jump 200.
        cannonDamage = mainData.Health / 10;
        teethDamage = mainData.Health / 8;
        dashDamage = mainData.Health / 8;
        jumpDamage = mainData.Health / 5;

        var healthFactor = EnemySpawnManager.Instance.EnemyHealthFactor;
        teethHealth = (int)((shipPower) * 1.5f * healthFactor);

        // Example: Attack 10, cannonCount 4 and Firecooltime 2 give shipPower 40 and manual damage
        // 20. At a health factor of 1 the boss gets 20 × 1.9 × 95 = 3610 health, and each tooth
        // gets 40 × 1.5 = 60.
        myHealth.SetHealthPoint((int)(manualAttackDamage * 1.9f * 95f * healthFactor));

        myCannon.damage = cannonDamage;
        hitFin.damage = dashDamage;
        hitJump.damage = jumpDamage;
    }

    void Start()
    {
        // spawnPos has to be set before RoamStart, because MakeRoamList places its points around
        // it.
        spawnPos = transform.position;
        RoamStart();

        DataCalculation();
    }

    protected override void Die()
    {
        base.Die();
        if(isDie)
            return;
        isDie = true;
        anim.SetInteger("Rotate", 0);
        // Zero turn speed and no target keep the body from turning during the death animation.
        turnSpeed = 0;
        targetAngle = -999f;
        anim.SetFloat("moveSpeedMultiple", 1f);
        anim.SetLayerWeight(1, 0f);
        anim.SetTrigger("Die");
        

        StartCoroutine(DieAction());
    }

    IEnumerator DieAction()
    {
        yield return new WaitForSeconds(4f);
        // After 4 seconds the shark shrinks to nothing in 0.4 seconds, then spawns its reward and
        // is destroyed.
        transform.DOScale(0f, 0.4f).OnComplete(()=>
        {
            SpawnReward();
            Destroy(gameObject);
        });
    }

    void FixedUpdate()
    {
        {
            // A speed of 5 or less plays the swim at 0.7×, and 50 or more at 5×. At speed 27.5 the
            // factor is 0.5 and the multiplier 2.85.
            var factor = Mathf.InverseLerp(5f, 50f, rigidbody.velocity.magnitude);
            var moveSpeedMultiple = Mathf.Lerp(0.7f, 5f, factor);
            anim.SetFloat("moveSpeedMultiple", moveSpeedMultiple);
        }

        SharkRotate();
    }

    void SharkRotate()
    {
        if (rigidbody.velocity.sqrMagnitude > 0f)
        {
            if(isDie)
            {
                return;
            }

            if (targetAngle != -999f)
            {
                // rot is the current heading angle minus the target. Values in [0,180), or at or
                // below -180, turn right; the rest turn left. For example, -200 turns right and
                // 200 turns left. Within ±2 degrees the turn animation is set to 0.
                var rot = myMathf.GetAngleForward(transform.forward) - targetAngle;
                bool isRight = false;
                if (rot >= 0 && rot < 180)
                {
                    isRight = true;
                }
                else if (rot <= 0 && rot > -180)
                {
                    isRight = false;
                }
                else if (rot <= -180)
                {
                    isRight = true;
                }
                else
                {
                    isRight = false;
                }

                if ((rot < 2f + Mathf.Epsilon) && (rot > -2f - Mathf.Epsilon))
                {
                    anim.SetInteger("Rotate", 0);
                }
                else if(isRight)
                {
                    anim.SetInteger("Rotate", 1);
                }
                else
                {
                    anim.SetInteger("Rotate", 2);
                }

                // The body turns by one step of turnSpeed × fixedDeltaTime only while the
                // remaining angle exceeds that step. At 90 degrees per second and a 0.02 step,
                // that is 1.8 degrees.
                var curFrameAngle = turnSpeed * Time.fixedDeltaTime;
                var absAngle = Mathf.Abs(rot);

                if (absAngle > curFrameAngle)
                {
                    transform.Rotate(0f, (isRight ? curFrameAngle : -curFrameAngle), 0f, Space.World);
                }
                else if (absAngle < Mathf.Epsilon && absAngle > -Mathf.Epsilon)
                {
                    transform.Rotate(0f, (isRight ? absAngle : -absAngle), 0f, Space.World);
                }
            }
            else
            {
                anim.SetInteger("Rotate", 0);
            }
        }
    }

    /// <summary>
    /// Replaces the roam points with the single point status.position and restarts Roam without
    /// ChangeForcePower. It also raises a dived model and turns the collider back on.
    /// </summary>
    private void GoBack()
    {
        StopCoroutine("ChangeForcePower");
        StopCoroutine("Roam");
        roamPosList.Clear();
        roamPosList.Add(status.position);
        StartCoroutine("Roam");
        // Only a model below y -6, as during a dash dive at -12, is tweened back up. DOKill first
        // stops any dive tween still running.
        if(modelTrans.localPosition.y < -6f)
        {
            modelTrans.DOKill();
            modelTrans.DOMoveY(0f, 0.3f);
        }

        myCol.enabled = true;
    }

    [ContextMenu("RoamStart")]
    void RoamStart()
    {
        // Both coroutines are started by name so that GoBack and Roam can stop them by name.
        MakeRoamList();
        StartCoroutine("ChangeForcePower");
        StartCoroutine("Roam");
    }

    void MakeRoamList()
    {
        roamPosList.Clear();

        // The integer Random.Range excludes its upper bound, so this makes 6 points. Each point
        // lies 30 to 70 units from spawnPos in a random direction, flattened to y 0.
        var roamPointCount = UnityEngine.Random.Range(6, 7);
        for(int i = 0; i != roamPointCount; ++i)
        {
            Vector3 pos = spawnPos + Quaternion.Euler(0, UnityEngine.Random.Range(0f, 360f), 0f) * Vector3.forward * UnityEngine.Random.Range(30, MAX_ROAMDISTANCE);
            pos.y = 0f;
            roamPosList.Add(pos);
        }
    }

    IEnumerator ChangeForcePower()
    {
        speedPower = 10f;
        while(true)
        {
            if(isDie)
                yield break;
            // Every 6 to 10 seconds, speedPower is drawn from 5 to 7 and turnSpeed follows
            // linearly from 60 to 120. A speed of 6 gives 90 degrees per second. The first
            // interval runs at speed 10.
            yield return new WaitForSeconds(UnityEngine.Random.Range(6f, 10f));
            speedPower = UnityEngine.Random.Range(5f, 7f);

            var factor = Mathf.InverseLerp(5f, 7f, speedPower);

            turnSpeed = Mathf.Lerp(60f, 120f, factor);
        }
    }

    IEnumerator Roam()
    {
        // Animator layer 1 is fully weighted while roaming and cleared before the dash.
        anim.SetLayerWeight(1, 1f);
        WaitForFixedUpdate wait = new WaitForFixedUpdate();
        while (true)
        {
            if(isDie)
                yield break;

            if (roamPosList.Count > 0)
            {
                var nextPos = roamPosList[0];

                while (true)
                {
                    if(isDie)
                        yield break;

                    Vector3 dir = nextPos - transform.position;

                    var angle = myMathf.GetAngleForward(dir.normalized);

                    targetAngle = angle;
                    // A point counts as reached within 8 units. The body steers through
                    // targetAngle while AddForce pushes along its current facing.
                    if (Mathf.Abs(dir.magnitude) < 8f)
                    {
                        roamPosList.RemoveAt(0);
                        break;
                    }
                    rigidbody.AddForce(transform.forward * speedPower, ForceMode.Acceleration);

                    yield return wait;
                }
            }
            else
            {
                // Once all points are reached, roaming hands over to the dash. The break ends
                // Roam, which restarts only when DashRoutine or JumpAttack calls RoamStart.
                StopCoroutine("ChangeForcePower");
                anim.SetLayerWeight(1, 0f);
                targetAngle = -999f;
                DashStart();
                break;
            }


            yield return wait;
        }
    }

    [ContextMenu("dash")]
    void DashStart()
    {
        
        StartCoroutine(DashRoutine());
    }

    IEnumerator DashRoutine()
    {
        yield return new WaitUntil(() => GameManager.Instance.playerShip != null);
        // If the player is more than 300 units away, the dash is skipped and a fresh roam begins.
        if((status.position - GameManager.Instance.playerShip.transform.position).magnitude > 300f)
        {
            RoamStart();
            yield break;
        }

        WaitForFixedUpdate wait = new WaitForFixedUpdate();

        // Waits until base layer 0 is in Idle before diving.
        while(true)
        {
            AnimatorStateInfo info = anim.GetCurrentAnimatorStateInfo(0);
            if(info.IsName("Idle"))
            {
                break;
            }
            yield return null;
        }

        bool ready = false;
        // From here until the jump resurfaces, the collider is off and IsOnTheWater returns false
        // to both patterns.
        myCol.enabled = false;

        isOnTheWater = false;

        // The model sinks to y -12 over 3 seconds. The tween's callback sets ready, which holds
        // back the dashes until the dive ends.
        modelTrans.DOMoveY(-12f, 3f).OnComplete(()=>
        {
            ready = true;
        });

        yield return new WaitUntil(() => ready);

        // The integer range gives 3 dashes.
        int dashCount = UnityEngine.Random.Range(3, 4);
        for(int i = 0; i < dashCount; ++i)
        {
            dashWarningObj.SetActive(true);
            anim.SetTrigger("DashReady");
            float totalTime = 0f;
            float duration = 2f;
            // The player ship is captured once per dash. If it is gone, the 2-second aiming phase
            // ends early.
            ShipBase p = GameManager.Instance.playerShip;
            while(true)
            {
                if(p == null)
                    break;

                totalTime += Time.deltaTime;
                if (totalTime >= duration)
                    break;

                Vector3 dir = p.transform.position - transform.position;
                dir.y = 0f;
                transform.forward = Vector3.Lerp(transform.forward, dir.normalized, Time.deltaTime * 2f);

                var pos = dashWarningObj.transform.position;
                // The warning object is held at height 0.1 while the shark turns.
                pos.y = 0.1f;
                dashWarningObj.transform.position = pos;
                yield return null;
            }

            yield return new WaitForSeconds(1.5f);

            anim.SetTrigger("Dash");
            yield return new WaitForSeconds(0.2f);
            AudioManager.Instance.PlaySFX("shark_dash");
            dashWarningObj.SetActive(false);
            hitFin.gameObject.SetActive(true);

            // The weight of layer 1 is saved, zeroed for the dash and restored 1.3 seconds later.
            var weight = anim.GetLayerWeight(1);
            anim.SetLayerWeight(1, 0f);
            // SetRelative makes the target 90 units ahead of the current position, reached in 1.5
            // seconds. The fin hit object stays active only for that tween.
            transform.DOMove(transform.forward * 90f, 1.5f).SetRelative().OnComplete(()=>
            {
                hitFin.gameObject.SetActive(false);
            });

            yield return new WaitForSeconds(1.3f);
            anim.SetLayerWeight(1, weight);
            anim.CrossFade("Idle", 1f);

            yield return new WaitForSeconds(0.6f);

            // After each dash the shark moves 25 units to one side, then closes in to within 60 of
            // the player, if there still is one.
            Vector3 right = UnityEngine.Random.value <= 0.5f ? transform.right : -transform.right;
            Vector3 movePos = transform.position + (right * 25f);

            if(GameManager.Instance.playerShip != null)
            {
                Vector3 toPlayer = GameManager.Instance.playerShip.transform.position - movePos;
                toPlayer.y = 0f;
                var dist = toPlayer.magnitude;

                // Example: with movePos at (25,0,0) and the player at (25,0,100), the distance is
                // 100. So movePos moves 40 toward the player, to (25,0,40).
                if(dist > 60f)
                {
                    movePos += (toPlayer.normalized * (dist - 60f));
                }
            }

            while(true)
            {
                Vector3 dir = movePos - transform.position;
                var angle = myMathf.GetAngleForward(dir.normalized);
                // This uses faster turning and more force than roaming. targetAngle is cleared on
                // arrival so the next dash aims by its lerp alone.
                turnSpeed = 75f;
                speedPower = 40;
                targetAngle = angle;

                rigidbody.AddForce(transform.forward * speedPower, ForceMode.Acceleration);

                if (Mathf.Abs(dir.magnitude) <= 8f)
                {
                    targetAngle = -999f;
                    break;
                }

                yield return wait;
            }
        }

        // After the last dash, the jump attack begins.
        StartCoroutine(JumpAttack());
    }

    IEnumerator JumpAttack()
    {
        // Falls back to the shark's own position when there is no player ship.
        Vector3 targetPos = transform.position;
        if(GameManager.Instance.playerShip != null)
        {
            targetPos = GameManager.Instance.playerShip.transform.position;
        }

        WaitForFixedUpdate wait = new WaitForFixedUpdate();

        warnCircleObj.SetActive(true);

        {
            var pos = warnCircleObj.transform.position;
            pos.y = 0.1f;
            warnCircleObj.transform.position = pos;
        }

        while (true)
        {
            if(GameManager.Instance.playerShip != null)
            {
                targetPos = GameManager.Instance.playerShip.transform.position;
            }

            Vector3 pos = transform.position;
            pos.y = 0f;
            Vector3 dir = targetPos - pos;

            var angle = myMathf.GetAngleForward(dir.normalized);
            targetAngle = angle;
            turnSpeed = 75f;
            speedPower = 40;

            // Chases the player's latest position until within 10 units on the flat plane, then
            // holds 1 second before triggering the jump.
            if (dir.magnitude >= 10f)
            {
                rigidbody.AddForce(transform.forward * speedPower, ForceMode.Acceleration);
            }
            else
            {
                yield return new WaitForSeconds(1f);
                warnCircleObj.SetActive(false);
                anim.SetLayerWeight(1, 0f);
                anim.SetTrigger("Jump");
                break;
            }
            yield return wait;
        }

        yield return new WaitForSeconds(0.79f);
        
        {
            // After 0.79 seconds the jump hitbox turns on, and a pooled splash of scale 12 appears
            // at y 0.05.
            hitJump.gameObject.SetActive(true);

            Vector3 toPosition = transform.position;
            toPosition.y = 0.05f;
            GameObject useObj = null;
            AudioManager.Instance.PlaySFX("shark_jump");
            if(ObjectPoolManager.TryGetNextObject("WaterSplash03", toPosition, Quaternion.Euler(-90f, 0f, 0f), out useObj))
                useObj.transform.localScale = Vector3.one * 12;
        }

        yield return new WaitForSeconds(.5f);

        // For 2.4 seconds of fixed steps, the shark keeps pushing forward at the speedPower of 40.
        // A second splash and sound come at 1.05 seconds, and waterSplash keeps that splash to
        // one.
        float totalTime = 0f;
        float duration = 2.4f;

        bool waterSplash = false;

        while (true)
        {
            totalTime += Time.fixedDeltaTime;
            if(!waterSplash && totalTime >= 1.05f)
            {
                waterSplash = true;

                Vector3 toPosition = transform.position;
                toPosition.y = 0.05f;
                GameObject useObj = null;
                if(ObjectPoolManager.TryGetNextObject("WaterSplash03", toPosition, Quaternion.Euler(-90f, 0f, 0f), out useObj))
                    useObj.transform.localScale = Vector3.one * 12;

                AudioManager.Instance.PlaySFX("boss_water_splash");
            }
            if (totalTime >= duration)
                break;

            rigidbody.AddForce(transform.forward * speedPower, ForceMode.Acceleration);
            yield return wait;
        }

        hitJump.gameObject.SetActive(false);
        // Resurfacing over 2 seconds completes the cycle: roaming restarts, and the collider and
        // IsOnTheWater come back on.
        modelTrans.DOMoveY(0f, 2f).OnComplete(() =>
        {
            RoamStart();
            myCol.enabled = true;
            isOnTheWater = true;
        });
    }

    void PushJumpHit(Health health)
    {
        if (health.myShip != null)
        {
            var ship = health.myShip;
            Vector3 dir = ship.transform.position - transform.position;
            dir.y = 0f;

            // When the ship is nearly in line on the x axis, x is randomised within ±0.7. This
            // gives the push a sideways part and a direction even when the ship is right on top of
            // the shark.
            if (Mathf.Abs(dir.x) <= 0.1f)
            {
                dir.x = UnityEngine.Random.Range(-0.7f, 0.7f);
            }

            dir.Normalize();
            // VelocityChange adds 30 units per second away from the shark, ignoring the ship's
            // mass.
            ship.rigidbody.AddForce(dir * 30f, ForceMode.VelocityChange);
        }
    }

    void ShootMouse()
    {
        anim.SetTrigger("Mouse");
        StartCoroutine(MouseAnimWait());
    }

    IEnumerator MouseAnimWait()
    {
        // Waits one frame after the Mouse trigger before spawning the tooth at the pivot. The
        // tooth gets the health and damage set in DataCalculation.
        yield return null;
        SharkMouse mouse = Instantiate(mouseSrc, mouseFirePivot.transform.position, mouseFirePivot.rotation).GetComponent<SharkMouse>();
        mouse.myHealth.SetHealthPoint(teethHealth);
        mouse.SetDamage(teethDamage);

        AudioManager.Instance.PlaySFX("shark_tooth");
    }

    void ShootCannon()
    {
        myCannon.Shoot();
    }
}
