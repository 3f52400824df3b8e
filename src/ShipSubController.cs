/*
 * Controls an escort ship that, each physics step, steers to a slot at an offset from a leader
 * transform, with speed and turn bonus growing with distance. In Follow state it holds the slot
 * and matches the leader's heading. In Combat it turns and moves by its combat style and pauses
 * weapons while sailing back from far out of formation. SetTarget sets the leader and offset and
 * restarts the loop. The leader switches modes through SetState.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(ShipBase))]
public class ShipSubController : MonoBehaviour
{
    /// <summary>
    /// Hides Component.transform with a field cached in Awake.
    /// </summary>
    [HideInInspector]
    public new Transform transform;
    [HideInInspector]
    public ShipBase myShip { get; private set; }
    public ShipState state;
    public Transform targetTrans;
    public Vector3 offset { get; private set; }
	public Health targetEnemy;
	[HideInInspector]
	public ShipBase myCaptain;
    [SerializeField]
    ECombatStyle combatStyle;
    public bool isFollowPause;
    private Vector3 startPos;

    private void Awake()
    {
        myShip = GetComponent<ShipBase>();
        transform = GetComponent<Transform>();
    }

    /// <summary>
    /// Stops and restarts by name so only one Follow loop runs; a loop started by name can be
    /// stopped only by name.
    /// </summary>
    private void OnEnable()
    {
        StopCoroutine("Follow");
        StartCoroutine("Follow");
    }

    private void Start()
    {
        // Die is hooked to both destruction and death, so the leader's list is updated either way.
        myShip.beforeDestroyAction += Die;
        myShip.myHealth.AddDieAction(() => Die());
    }

    public void SetBaseData(ShipBaseData data)
    {
        myShip.SetBaseData(data);
        combatStyle = data.combatStyle;
    }



    public void SetTarget(Transform target,Vector3 offset)
    {
        targetTrans = target;
        this.offset = offset;

        // The slot is frozen as startPos at this moment; Follow uses it once the leader transform
        // becomes null.
        if (targetTrans != null)
            startPos = targetTrans.TransformVector(offset) + targetTrans.position;

        StopCoroutine("Follow");
        StartCoroutine("Follow");
    }

    public void SetTarget(ShipBase captain, Vector3 offset)
    {
        myCaptain = captain;

        // A null captain returns before SetTarget, leaving the previous leader transform and
        // offset in place.
        if (myCaptain == null)
        {
            return;
        }

        SetTarget(myCaptain.transform, offset);
    }

    public void SetState(ShipState state)
    {
        this.state = state;
        if (myShip)
        {
            myShip.SetState(state);
        }
    }

    private IEnumerator Follow()
    {
        WaitForFixedUpdate wait = new WaitForFixedUpdate();
        while (true)
        {
			// Steering stops entirely while the game is on an island or the follow is paused.
			if (GameManager.Instance != null && GameManager.Instance.IsInIsland == true)
			{
				yield return wait;
				continue;
			}

			if (isFollowPause)
			{
				yield return wait;
				continue;
			}

            Vector3 followPos;
            if (targetTrans != null)
            {
                followPos = targetTrans.TransformVector(offset) + targetTrans.position;
            }
            else
            {
                followPos = startPos;
            }

            float magnitude;

            var dir = followPos - transform.position;
            magnitude = dir.magnitude;

            switch (state)
            {
                case ShipState.Follow:
                    {
                        myShip.isRotateMode = false;
                        // Within 6 units of the slot the escort stops approaching and only matches
                        // the captain's heading, so the formation lines up.
                        if (magnitude < 6f)
                        {
                            if (myCaptain != null)
                            {
                                var captainDir = myCaptain.transform.forward;
                                float angle = myMathf.GetAngleForward(captainDir);
                                myShip.SetTargetAngle(angle);
                            }
                            yield return wait;
                            continue;
                        }
                        FollowTarget(followPos,magnitude);
                    }
                    break;
                case ShipState.Combat:
                    CombatStyleMove(magnitude);

                    // Within 35 units of the slot the escort fights freely with weapons on.
                    // Farther out, non-Rush escorts pause their weapons and sail back, while Rush
                    // escorts keep charging.
                    if (magnitude < 35f)
                    {
                        foreach (WeaponBase weapon in myShip.weaponList)
                        {
                            weapon.isPause = false;
                        }

                        yield return wait;
                        continue;
                    }

                    if (combatStyle != ECombatStyle.Rush)
                    {
                        foreach (WeaponBase weapon in myShip.weaponList)
                        {
                            weapon.isPause = true;
                        }

                        FollowTarget(followPos, magnitude);
                    }

                    break;
                default:
                    break;
            }

            yield return wait;
        }

    }

    // offset 이동 스타일
    private void CombatStyleMove(float distToFollowPos)
    {
        // Adopts the first target found among its weapons; no steering happens on the step it is
        // picked.
        if(targetEnemy == null)
        {
            foreach(WeaponBase weapon in myShip.weaponList)
            {
                if(weapon.Target != null)
                {
                    targetEnemy = weapon.Target;
                    break;
                }
            }
        }
        else
        {
            Vector3 dir = targetEnemy.transform.position - transform.position;
            dir.y = 0.0f;
            dir.Normalize();
            switch (combatStyle)
            {
                case ECombatStyle.Nothing:
                    break;
                case ECombatStyle.LootAt:
                    myShip.isRotateMode = true;
                    myShip.SetTargetAngle(myMathf.GetAngleForward(dir));
                    break;
                case ECombatStyle.Rush:
                    myShip.isRotateMode = false;
                    myShip.SetTargetAngle(myMathf.GetAngleForward(dir));
                    myShip.Acceleration(myShip.acceleration);
                    break;
                case ECombatStyle.Vertical:

                    Vector3 left = Vector3.Cross(Vector3.up, dir);
                    Vector3 right = -left;

                    if (Vector3.Angle(transform.forward, left) <= 90f)
                    {
                        myShip.SetTargetAngle(myMathf.GetAngleForward(left));
                    }
                    else
                    {
                        myShip.SetTargetAngle(myMathf.GetAngleForward(right));
                    }
                    myShip.isRotateMode = true;

                    // 이동은 동시에 할수있음
                    break;

                default:
                    break;
            }

            
        }



    }


    /// <summary>
    /// Closes in faster the farther off the slot is. t = InverseLerp(0, 20, distance), clamped to
    /// 0–1. At 10 units t is 0.5, giving 1.3 times acceleration and a 10 degree turn bonus; at 40
    /// units it is capped at 1.5 times and 20.
    /// </summary>
    private void FollowTarget(Vector3 targetPos,float magnitude)
	{
        float t = Mathf.InverseLerp(0, 20, magnitude);
        float speedTerm = Mathf.Lerp(1.1f, 1.5f, t);

        Vector3 dir = targetPos - transform.position;
        float angle = myMathf.GetAngleForward(dir.normalized);
        float bonusAngle = Mathf.Lerp(0, 20, t);
        myShip.bonusTurnSpeed = bonusAngle;
        myShip.SetTargetAngle(angle);
        myShip.Acceleration(myShip.acceleration* speedTerm);
    }


    private void Die()
    {
        // Removes this escort from the leader's ShipController list, if the leader has one, so the
        // leader does not keep a dead escort.
        if(targetTrans != null)
        {
            ShipController targetScript = targetTrans.GetComponent<ShipController>();
            if (targetScript != null && targetScript.subShipList.Contains(this))
            {
                targetScript.subShipList.Remove(this);
            }
        }
    }


}
