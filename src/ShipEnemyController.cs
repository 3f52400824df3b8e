/*
 * Drives an enemy lead ship each physics step. Every 1.5 seconds it picks the nearest target,
 * chases it, and switches to a combat pattern chosen by the ship's combat style once the target is
 * close. If the chase drags the ship too far from where it began, it sails back. With no target, a
 * patrol ship sails its course back and forth. State changes are pushed to the ship and to every
 * escort in subShipList, and escorts are spawned into formation slots. Coroutine handles are kept
 * in fields so FixedUpdate can stop or restart them, and FixedUpdate and GoBackRoutine share
 * isGoingBack and placeGoBack.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(ShipBase))]
public class ShipEnemyController : MonoBehaviour
{
    [SerializeField]
    private ShipBase myShip;
    /// <summary>
    /// Last state pushed to the ship and escorts; it is compared each step so SetState runs mostly
    /// on a change.
    /// </summary>
    private ShipState state;

    public Health targetEnemy;

	public List<ShipSubController> subShipList = new List<ShipSubController>();

    private Coroutine followCoroutine;
    private Coroutine rotateCoroutine;
    private Coroutine combatMoveCoroutine;
    /// <summary>
    /// Seconds of thrust and of drifting in CombatMove's alternating cycle.
    /// </summary>
    private float combatMoveTime = 4f;
    private float combatRestTime = 7f;
    /// <summary>
    /// Set by GoBackRoutine or GoBackStartPosition; while it is true FixedUpdate does nothing past
    /// its death check.
    /// </summary>
    private bool isGoingBack;

    private EShipMoveType moveType;
    /// <summary>
    /// Anchor of the current chase, used for the leash; Vector3.zero means no anchor is recorded.
    /// </summary>
    private Vector3 placeGoBack = Vector3.zero;
    private UI_WorldMapSameScale patrolWorldIcon;
    private Coroutine goBackCoroutine;
    /// <summary>
    /// Index into patrolCourseList of the point being sailed to. It is a field, so a restarted
    /// PatrolRoutine continues from where the last one stopped.
    /// </summary>
    private int courseIndex;
    private List<ShipBase> patrolSubShipList;

    private PatrolStatus myPatrolStatus;
    private Vector3 vecZero = Vector3.zero;
    private List<Vector3> patrolCourseList = new List<Vector3>();

    private int lineSlot;

    private void Awake()
	{
        myShip = GetComponent<ShipBase>();
    }

	/// <summary>
	/// Starts target scanning and hooks death, so a dead ship leaves the spawn manager and its
	/// escorts are released.
	/// </summary>
	private void OnEnable()
	{
		StartCoroutine(NearTargetCheck());
		myShip.myHealth.AddDieAction(() => RemoveEnemySpawnManager());
	}

	/// <summary>
	/// Restarts the return timer: any pending GoBackStartPosition is stopped first, so only one
	/// timer runs.
	/// </summary>
	public  void  StartGoBackStartPositionCoroutine(float waitTime = 60f)
    {
        if (goBackCoroutine != null)
		{
			StopCoroutine(goBackCoroutine);
			goBackCoroutine = null;
		}

		goBackCoroutine = StartCoroutine(GoBackStartPosition(waitTime));
	}

	/// <summary>
	/// Position is read one frame after the call, then the ship waits out the delay and heads back
	/// there.
	/// </summary>
	private IEnumerator GoBackStartPosition(float time)
	{
		yield return null;

		Vector3 startPosition = transform.position;

		yield return new WaitForSeconds(time);

        // From here isGoingBack is never cleared by this routine, so FixedUpdate stops all chasing
        // and combat for good.
        isGoingBack = true;

		while (true)
		{
			Vector3 dir = startPosition - transform.position;
			dir.y = 0f;
			float angle = myMathf.GetAngleForward(dir);
			myShip.SetTargetAngle(angle);
			myShip.Acceleration(myShip.acceleration);

			// 36 is 6 squared: the ship is removed only within 6 units of its start and while its
			// first child mesh is seen by no camera, so it is never removed in view.
			if (dir.sqrMagnitude < 36f && !GetComponentInChildren<MeshRenderer>().isVisible)
			{
				myShip.ShipDestroy(false);
			}

			yield return null;
		}
	}

	/// <summary>
	/// Runs on death. Each escort loses its leader transform and has its ShipSubController replaced
	/// by a ShipEnemyController, so it carries on as an independent enemy.
	/// </summary>
	private void RemoveEnemySpawnManager()
	{
		EnemySpawnManager.Instance.RemoveEnemyList(myShip);

		for (int i = 0; i < subShipList.Count; i++)
		{
			if (subShipList[i] == null)
				continue;

			subShipList[i].targetTrans = null;
			var script = subShipList[i].gameObject.GetComponent<ShipSubController>();
			if (script != null)
			{
				Destroy(script);
				subShipList[i].gameObject.AddComponent<ShipEnemyController>();
			}
		}
	}

    /// <summary>
    /// Checks in order: death stops every behaviour coroutine, and a return in progress skips
    /// everything. The leash check may start a return. Otherwise the target's distance picks combat
    /// or chase, and having no target means patrol or wait.
    /// </summary>
    private void FixedUpdate()
    {
        if (myShip.IsDie)
        {
            if (followCoroutine != null)
            {
                StopCoroutine(followCoroutine);
            }
            if (rotateCoroutine != null)
            {
                StopCoroutine(rotateCoroutine);
            }
            if (combatMoveCoroutine != null)
            {
                StopCoroutine(combatMoveCoroutine);
            }

            return;
        }

        if (isGoingBack)
            return;


        // 플레이스 고백이 있으면
        if (placeGoBack != vecZero)
        {
            Vector3 dirToStartPosition = placeGoBack - transform.position;

            // 너무 멀리 나갔으면 돌아가라!
            if (dirToStartPosition.sqrMagnitude > 25600f)
            {
                bool hasNoTarget = false;
                bool shouldGoBack = false;

                if (targetEnemy == null)
                {
                    hasNoTarget = true;
                    shouldGoBack = true;
                }

                if (!hasNoTarget)
                {
                    var target = targetEnemy.transform.position - transform.position;
                    if (target.sqrMagnitude > 20 * 20)
                    {
                        shouldGoBack = true;
                    }
                }

                if (shouldGoBack)
                {
					// Setting isGoingBack first makes every later FixedUpdate return early, so no
					// follow or combat coroutine restarts while GoBackRoutine steers.
					isGoingBack = true;
					StartCoroutine(GoBackRoutine());

					// The chase coroutine is stopped so it does not keep steering against
					// GoBackRoutine.
					if (followCoroutine != null)
					{
						StopCoroutine(followCoroutine);
						followCoroutine = null;
					}

					state = ShipState.Follow;
					myShip.SetState(state);
					foreach (ShipSubController subShip in subShipList)
					{
						subShip.SetState(state);
					}

					myShip.SetState(state);
					switch (myShip.baseData.combatStyle)
					{
						case ECombatStyle.Nothing:
							break;
						case ECombatStyle.Rush:
							break;

						// Vertical ships also drop their broadside turn and move cycle, which
						// would otherwise keep steering during the return.
						case ECombatStyle.Vertical:
							if (rotateCoroutine != null)
							{
								StopCoroutine(rotateCoroutine);
								rotateCoroutine = null;
							}
							if (combatMoveCoroutine != null)
							{
								StopCoroutine(combatMoveCoroutine);
								combatMoveCoroutine = null;
							}
							break;
						case ECombatStyle.LootAt:
							break;
						default:
							break;
					}

					return;
                }   
            }
        }

        if (targetEnemy != null)
        {
            // dir points from the target to this ship, so Rush and LootAt are given -dir to face
            // the target.
            var dir = transform.position - targetEnemy.transform.position;

            // Combat starts once the target is closer than ConstValue.CannonRange minus 5 units;
            // farther away the ship chases.
            if (dir.magnitude < ConstValue.CannonRange - 5f)
            {
                if (state != ShipState.Combat)
                {
                    state = ShipState.Combat;
                    myShip.SetState(state);
                    foreach (ShipSubController subShip in subShipList)
                    {
                        subShip.SetState(state);
                    }
                }

                dir.y = 0.0f;
                dir.Normalize();

                // In combat the chase stops and the style's own steering takes over.
                if (followCoroutine != null)
                {
                    StopCoroutine(followCoroutine);
                    followCoroutine = null;
                }

                switch (myShip.baseData.combatStyle)
                {
                    case ECombatStyle.Nothing:
                        break;
                    case ECombatStyle.Rush:
                        // Called every step, so the charge heading follows a moving target.
                        CombatRush(-dir);
                        break;

                    case ECombatStyle.Vertical:
                        CombatVertical(dir);
                        break;
                    case ECombatStyle.LootAt:
                        CombatLookAt(-dir);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                if (state != ShipState.Follow)
                {
                    state = ShipState.Follow;
                    myShip.SetState(state);
                    foreach (ShipSubController subShip in subShipList)
                    {
                        subShip.SetState(state);
                    }

                    myShip.SetState(state);
                }

                switch (myShip.baseData.combatStyle)
                {
                    case ECombatStyle.Nothing:
                        break;
                    case ECombatStyle.Rush:
                        break;

                    // Out of combat range, the Vertical coroutines are stopped and their handles
                    // cleared, so CombatVertical starts them fresh on the next approach.
                    case ECombatStyle.Vertical:
                        if (rotateCoroutine != null)
                        {
                            StopCoroutine(rotateCoroutine);
                            rotateCoroutine = null;
                        }
                        if (combatMoveCoroutine != null)
                        {
                            StopCoroutine(combatMoveCoroutine);
                            combatMoveCoroutine = null;
                        }
                        break;
                    case ECombatStyle.LootAt:
                        break;
                    default:
                        break;
                }

                // The first chase records where it began, so the leash is measured from there and
                // not from wherever the ship is later. A patrol still sailing its course is stopped
                // so the chase below can start.
                if (placeGoBack == Vector3.zero)
                {
                    SetGoBackPlace(transform.position);

                    if (followCoroutine != null)
                    {
                        StopCoroutine(followCoroutine);
                        followCoroutine = null;
                    }
                }

                // Started only when none runs, so calling this every step does not pile up chase
                // coroutines.
                if (followCoroutine == null)
                {
                    followCoroutine = StartCoroutine(TargetFollowRoutine());
                }
            }
           
        }
        else
        {
            // With no target and nothing running, a patrol ship resumes its course; a WAIT ship
            // stays where it is.
            if(followCoroutine == null)
            {
                switch (moveType)
                {
                    case EShipMoveType.WAIT:
                        break;
                    case EShipMoveType.PATROL:
                        followCoroutine = StartCoroutine(PatrolRoutine());
                        break;
                    default:
                        break;
                }

            }

            if (state != ShipState.Follow)
            {
                state = ShipState.Follow;
                myShip.SetState(state);
                foreach (ShipSubController subShip in subShipList)
                {
                    subShip.SetState(state);
                }

                myShip.SetState(state);
            }

			switch (myShip.baseData.combatStyle)
			{
				case ECombatStyle.Nothing:
					break;
				case ECombatStyle.Rush:
					break;

				case ECombatStyle.Vertical:
					if (rotateCoroutine != null)
					{
						StopCoroutine(rotateCoroutine);
						rotateCoroutine = null;
					}
					if (combatMoveCoroutine != null)
					{
						StopCoroutine(combatMoveCoroutine);
						combatMoveCoroutine = null;
					}
					break;
				case ECombatStyle.LootAt:
					break;
				default:
					break;
			}

		}

		// The world-map icon is moved to the ship each step while it is shown.
		if (patrolWorldIcon != null && patrolWorldIcon.gameObject.activeSelf)
        {
            patrolWorldIcon.SetPosition(transform.position);
        }



    }

    /// <summary>
    /// Steers to placeGoBack until within 10 units (100 squared), accelerating every step. Patrol
    /// ships then clear the anchor and resume the patrol from courseIndex. Other ships keep the
    /// anchor, so their next chase is measured from the same point. Clearing targetEnemy and
    /// isGoingBack last means FixedUpdate takes over again only after arrival.
    /// </summary>
    private IEnumerator GoBackRoutine()
    {
        WaitForFixedUpdate wait = new WaitForFixedUpdate();

        while (true)
        {
            Vector3 dir = placeGoBack - transform.position;
            if (dir.sqrMagnitude < 10*10)
            {
                break;
            }
            dir.y = 0f;
            dir.Normalize();
            float angle = myMathf.GetAngleForward(dir);
            if (myShip.isRotateMode)
            {
                // Rotate mode is left on by CombatLookAt or a Vertical escort style; it is cleared
                // before steering home.
                myShip.isRotateMode = false;
            }
            
            myShip.Acceleration(myShip.acceleration);
            myShip.SetTargetAngle(angle);

            yield return wait;
        }


        if (moveType == EShipMoveType.PATROL)
        {
            SetGoBackPlace(Vector3.zero);

            if (followCoroutine != null)
            {
                StopCoroutine(followCoroutine);
            }

            followCoroutine = StartCoroutine(PatrolRoutine());
        }

        // 타겟 해제
        targetEnemy = null;

        // 돌아가고있으면 해제
        isGoingBack = false;
    }

    

    public void SetGoBackPlace(Vector3 pos)
    {
        placeGoBack = pos;
    }



    /// <summary>
    /// Charges: faces the given direction with rotate mode off and thrusts on every call.
    /// </summary>
    private void CombatRush(Vector3 dir)
    {
        myShip.isRotateMode = false;
        float angle = myMathf.GetAngleForward(dir);
        myShip.SetTargetAngle(angle);
        myShip.Acceleration(myShip.acceleration);
    }

    /// <summary>
    /// Starts the broadside turn and the move cycle once each; while they run, later calls do
    /// nothing.
    /// </summary>
    private void CombatVertical(Vector3 dir)
    {
        // 회전
        if (rotateCoroutine == null)
        {
            rotateCoroutine = StartCoroutine(RotateVertical());
        }

        // 움직임
        if (combatMoveCoroutine == null)
        {
            combatMoveCoroutine = StartCoroutine(CombatMove());
        }
    }


    /// <summary>
    /// Keeps facing the target with rotate mode on, while CombatMove supplies the stop-and-go
    /// thrust.
    /// </summary>
    private void CombatLookAt(Vector3 dir)
    {
        myShip.isRotateMode = true;
        float angle = myMathf.GetAngleForward(dir);
        myShip.SetTargetAngle(angle);

        // 움직임
        if (combatMoveCoroutine == null)
        {
            combatMoveCoroutine = StartCoroutine(CombatMove());
        }
    }





    /// <summary>
    /// Alternates drifting and thrusting, starting with 7 seconds of rest and then 4 of thrust.
    /// Subtracting coolTime instead of zeroing keeps the overshoot. For example, at a 0.02 second
    /// step the switch comes after 350 steps of rest, then 200 of thrust.
    /// </summary>
    private IEnumerator CombatMove()
    {
        bool isMove = false;
        float totalTime = 0f;
        float coolTime = combatRestTime;
        WaitForFixedUpdate wait = new WaitForFixedUpdate();
        while (true)
        {
            totalTime += Time.fixedDeltaTime;
            if (isMove)
            {
                myShip.Acceleration(myShip.acceleration);
            }

            if (totalTime >= coolTime)
            {
                totalTime -= coolTime;

                isMove = !isMove;

                if (isMove)
                {
                    coolTime = combatMoveTime;
                }
                else
                {
                    coolTime = combatRestTime;
                }
            }

            yield return wait;
        }
    }

    /// <summary>
    /// Keeps running while the target is null and resumes steering as soon as one is set.
    /// </summary>
    private IEnumerator TargetFollowRoutine()
    {
        WaitForFixedUpdate wait = new WaitForFixedUpdate();
        while (true)
        {
            if (targetEnemy != null)
            {
                FollowTarget(targetEnemy.transform.position);
            }
            yield return wait;
        }
    }

    /// <summary>
    /// Sails the course back and forth. With 4 points it visits 0,1,2,3, then 2,1,0, then 1,2,3
    /// again, so the end points are not visited twice in a row. An empty course ends the routine at
    /// once.
    /// </summary>
    private IEnumerator PatrolRoutine()
    {
        WaitForFixedUpdate wait = new WaitForFixedUpdate();

        if (patrolCourseList.Count <= 0)
            yield break;

        bool goBack = false;

        while (true)
        {
            Vector3 target = patrolCourseList[courseIndex];
            FollowTarget(target);

            Vector3 dir = target - transform.position;
            // 25 is 5 squared: a point counts as reached within 5 units.
            if (dir.sqrMagnitude < 25f)
            {
                if (!goBack)
                {
                    courseIndex++;
                    if (courseIndex >= patrolCourseList.Count)
                    {
                        goBack = true;
                        // With a single course point the index stays at 0.
                        courseIndex = Mathf.Max(patrolCourseList.Count - 2, 0);
                    }

                }
                else
                {
                    courseIndex--;
                    if (courseIndex <= -1)
                    {
                        goBack = false;
                        // With 2 points, going back sets the index to 0 and then to 1 here, so the
                        // ship shuttles between them.
                        courseIndex = Mathf.Min(1, patrolCourseList.Count - 1);
                    }
                }

            }
            yield return wait;
        }
    }

    /// <summary>
    /// Refills health, destroys the current escorts, clears both lists and the formation slot, then
    /// spawns a fresh escort set from the stored patrol data.
    /// </summary>
    public void PatrolReset()
    {
        myShip.myHealth.SetFullHp();

        foreach (var item in patrolSubShipList)
		{
			if (item != null)
				Destroy(item.gameObject);
		}
        patrolSubShipList.Clear();
        subShipList.Clear();
        lineSlot = 0;

        SpawnPatrolSubShip(myPatrolStatus);
    }

    /// <summary>
    /// Places the ship at the patrol start, adopts its course and switches to patrol movement. It
    /// adds a world-map icon and registers a death action, then spawns escorts and starts the
    /// status panel check. On death the action removes the icon, starts the patrol's cool time and
    /// hides the combat panel.
    /// </summary>
    public void SetPatrolData(PatrolStatus status)
    {
        myPatrolStatus = status;
		transform.position = status.startPosition;
        transform.rotation = status.startRotation;
        patrolCourseList = status.patrolCourseList;
        moveType = EShipMoveType.PATROL;

        patrolWorldIcon = UI_Manager.Instance.ui_worldMap.GeneratePatrol();
        myShip.myHealth.AddDieAction(
            () =>
            {
                if (patrolWorldIcon)
                {
                    Destroy(patrolWorldIcon.gameObject);
                }

				GameManager.Instance.worldManager.AddPatrolCoolTimeList(status);
				CoolTimeManager.AddCooltimeSecondFromNow(status.patrolKey, status.coolTime);

				UI_PatrolCombatStatus ui = UI_Manager.Instance.ui_mainGame.ui_patrolCombatStatus;
				if (ui.gameObject.activeSelf)
				{
					ui.gameObject.SetActive(false);
				}
				// Stopped by name because CombatStatusCheck is started by name below; Unity stops
				// a coroutine by name only when it was started that way.
				StopCoroutine("CombatStatusCheck");

                UI_PatrolCombatStatus ui1 = UI_Manager.Instance.ui_mainGame.ui_patrolCombatStatus;
                if (ui1.gameObject.activeSelf)
                {
                    ui1.gameObject.SetActive(false);
                }
			}
        );

        SpawnPatrolSubShip(myPatrolStatus);

        StartCoroutine("CombatStatusCheck");
    }


	public void PatrolIconDestroy()
	{
		if (patrolWorldIcon)
		{
			Destroy(patrolWorldIcon.gameObject);
		}
	}


	/// <summary>
	/// Creates the escort list on first use; the callback records each spawned ship so PatrolReset
	/// can destroy it later.
	/// </summary>
	private void SpawnPatrolSubShip(PatrolStatus status)
	{
        if(patrolSubShipList == null)
            patrolSubShipList = new List<ShipBase>();

        foreach (var item in status.spawnList)
		{
			SpawnSubShip(item.count, item.shipType, (ShipBase ship) => { patrolSubShipList.Add(ship); });
		}
	}

	/// <summary>
	/// Shows the patrol combat panel when the player ship comes within 50 units (2500 squared) and
	/// hides it beyond 60 units (3600 squared). The gap stops the panel flickering at the edge. It
	/// waits while there is no player ship.
	/// </summary>
	private IEnumerator CombatStatusCheck()
	{
		var mesh = GetComponentInChildren<MeshRenderer>();
		var patrolStatus = UI_Manager.Instance.ui_mainGame.ui_patrolCombatStatus;
		while (true)
		{
			if (GameManager.Instance.playerShip == null)
			{
				yield return null;
				continue;
			}

			var dir = GameManager.Instance.playerShip.transform.position - transform.position;
			if (dir.sqrMagnitude < 2500f
				&& !patrolStatus.gameObject.activeSelf)
			{
				patrolStatus.gameObject.SetActive(true);
				patrolStatus.SetEnemy(myShip.myHealth);
				patrolStatus.SetPatrol();

				while (true)
				{
					// If the player ship is gone, dir keeps its last value, so the panel stays
					// until a player ship is again seen beyond 60 units.
					if (GameManager.Instance.playerShip != null)
					{
						dir = GameManager.Instance.playerShip.transform.position - transform.position;
					}

					if (dir.sqrMagnitude > 3600f)
					{
						patrolStatus.gameObject.SetActive(false);
						break;
					}
					yield return null;
				}
			}
			yield return null;
        }
    }

    /// <summary>
    /// Keeps the ship broadside to the target. Of the two directions at right angles to the line to
    /// the target, it takes the one within 90 degrees of the current heading, so the turn is the
    /// shorter one.
    /// </summary>
    private IEnumerator RotateVertical()
    {
        WaitForFixedUpdate wait = new WaitForFixedUpdate();
        while (true)
        {
            if (targetEnemy == null)
            {
                yield return wait;
                continue;
            }

            Vector3 dir = targetEnemy.transform.position - transform.position;
            dir.y = 0.0f;
            dir.Normalize();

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

            yield return wait;
        }
    }

    /// <summary>
    /// Steers toward a world point and thrusts; used for both chasing and patrolling.
    /// </summary>
    private void FollowTarget(Vector3 targetPos)
    {
        Vector3 dir = targetPos - transform.position;
        float angle = myMathf.GetAngleForward(dir.normalized);
        myShip.SetTargetAngle(angle);
        myShip.Acceleration(myShip.acceleration);
    }

    /// <summary>
    /// Keeps the last target when the finder set is empty, so targetEnemy is cleared only by
    /// GoBackRoutine.
    /// </summary>
    private IEnumerator NearTargetCheck()
    {
        var term = new WaitForSeconds(1.5f);
        var list = myShip.targetFinder.HealthHashSet;
        while (true)
        {
            // Distance is measured on all three axes; null entries in the finder's set are
            // skipped.
            float minDistance = float.PositiveInfinity;
            Health minEnemy = null;

            foreach (var item in list)
            {
                if (item != null)
                {
                    Vector3 dir = transform.position - item.transform.position;
                    float distance = dir.magnitude;
                    if (distance < minDistance)
                    {
                        minEnemy = item;
                        minDistance = distance;
                    }
                }
            }
            if (minEnemy != null)
            {
                targetEnemy = minEnemy;
            }
            yield return term;
        }

    }


	public void SpawnSubShip(int count, EShipType SpawnType, UnityAction<ShipBase> callBack)
	{
        // One random formation is fetched per call, and lineSlot indexes its slots across all
        // calls.
        List<Transform> lineData = ShipLineManager.Instance.GetRandomLineData();
        for (int i = 0; i < count; i++)
        {
            EShipType spawnType = SpawnType;
            // Escort tier from the leader's level: level 250 gives 250/100+1 = 3, and level 1200
            // gives 13, which is clamped to 10.
            int subLevel = Mathf.Clamp(myShip.myLevel / 100 + 1, 1, 10);


            // lineSlot carries over between spawn calls, so every escort takes the next formation
            // slot from the line data; PatrolReset sets it back to 0 when it replaces the escorts.
            var pos = transform.TransformVector(lineData[lineSlot].localPosition) + transform.position;

            ShipSubController script = ShipGenerator.Instance.SpawnSubShip(pos, transform.rotation, myShip, lineData[lineSlot].localPosition);
            ShipSubData subData = ShipDataManager.Instance.GetSubShipData(spawnType, (EShipSub)subLevel);
            // A tier with no data or no model falls back to the level 1 escort of the same type.
            if (subData == null || subData.modelSrc == null)
                subData = ShipDataManager.Instance.GetSubShipData(spawnType, EShipSub.LEVEL_01);
            ShipBaseData baseData = ShipDataManager.Instance.GetShipBaseData(spawnType);

            if (subData.enemyModelSrc != null)
            {
                script.myShip.SpawnShipModel(subData.enemyModelSrc, ELayerType.Enemy);
            }
            else
            {
				script.myShip.SpawnShipModel(subData.modelSrc, ELayerType.Enemy);
			}



            script.SetTarget(myShip, transform.TransformVector(lineData[lineSlot].localPosition));
			script.SetBaseData(baseData);
            // The escort becomes a sibling of the leader rather than its child, so it is not
            // carried by the leader's transform and keeps formation by steering.
            script.transform.SetParent(transform.parent);
            script.transform.forward = transform.forward;
            script.myShip.SetLevel(myShip.myLevel);
            AddSubShip(script);
            lineSlot++;
            // The callback runs after the escort is registered and its level is set, so callers
            // receive a fully set-up ship.
            callBack?.Invoke(script.myShip);
            EnemySpawnManager.Instance.AddOnlyHealth(script.myShip.myHealth);
            
        }
	}


	/// <summary>
	/// Ignores an escort already in the list, so repeated registration cannot duplicate state
	/// updates.
	/// </summary>
	protected void AddSubShip(ShipSubController ship)
    {
        if (subShipList.Contains(ship) == false)
        {
            subShipList.Add(ship);
        }
    }

    protected void RemoveSubShip(ShipSubController ship)
    {
        if (subShipList.Contains(ship) == true)
        {
            subShipList.Remove(ship);
        }
    }



}
