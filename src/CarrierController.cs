/*
 * Moves a ship along a list of waypoints and draws the route. SetDestination must run first: it
 * stores the list, puts the ship on the first point facing the second, and fills a world guide
 * line and a minimap line, with goal markers at the last point. MoveStart then runs a coroutine on
 * physics steps that steers and accelerates the ShipBase toward each waypoint in turn, turning in
 * place at each one before going on. A separate coroutine scrolls the guide material for as long
 * as the object lives.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using DG.Tweening;

[RequireComponent(typeof(ShipBase))]
public class CarrierController : MonoBehaviour
{
    [HideInInspector] public ShipBase myShip;
    /// <summary>
    /// Written by SetDestination and read by CarryStart, so SetDestination has to be called before
    /// MoveStart.
    /// </summary>
    List<Vector3> destinationList;
    [SerializeField] private LineRenderer guideLineRenderer;
    [SerializeField] private LineRenderer miniMapGuideLineRenderer;
    [SerializeField] private Material guideMaterial;
    private const float defaultGuideLinePosY = 0.2f;
    private Coroutine carryRoutine;

    private void Awake()
    {
        myShip = GetComponent<ShipBase>();
        StartCoroutine(GuideArrowMove());
    }

    public void SetDestination(List<Vector3> list)
    {
        destinationList = list;

        // Indexes 0 and 1 are read, so the list needs at least two points; the facing has its y
        // removed so the ship stays level.
        Vector3 forward = destinationList[1] - destinationList[0];
        forward.y = 0;
        forward.Normalize();

        transform.position = destinationList[0];
        transform.forward = forward;

        GameObject goalCircleObj = Resources.Load<GameObject>("Prefabs/GoalCircle");
        GameObject goalArrowObj = Resources.Load<GameObject>("Prefabs/GoalArrow");

        guideLineRenderer.positionCount = destinationList.Count;
        miniMapGuideLineRenderer.positionCount = destinationList.Count;

        for (int i = 0; i < destinationList.Count; i++)
        {
            Vector3 pos = destinationList[i];
            pos.y = defaultGuideLinePosY;

            // The last point gets the goal circle and an arrow 38 units back along the final leg.
            // The world line stops 12 units short of the goal and the minimap line stops 50 units
            // short, both measured along that same direction.
            if (i == destinationList.Count - 1)
            {
                Vector3 dir = destinationList[i - 1] - destinationList[i];
                dir.Normalize();

                Instantiate(goalCircleObj, pos, Quaternion.Euler(90, 0, 0));
                GameObject arrow = Instantiate(goalArrowObj, pos + dir * 38, Quaternion.identity);

                arrow.transform.LookAt(destinationList[i], Vector3.up);
                // LookAt points the arrow's forward at the goal, then the arrow is tilted 90
                // degrees about its own x axis.
                arrow.transform.Rotate(90, 0, 0, Space.Self);
                guideLineRenderer.SetPosition(i, pos + dir * 12);
                miniMapGuideLineRenderer.SetPosition(i, pos + dir * 50);
            }
            else
            {
                guideLineRenderer.SetPosition(i, pos);
                miniMapGuideLineRenderer.SetPosition(i, pos);
            }
        }
    }

    public void MoveStart()
    {
        // Stopping the previous run keeps a single coroutine steering the ship.
        if (carryRoutine != null)
            StopCoroutine(carryRoutine);
        carryRoutine = StartCoroutine(CarryStart());
    }

    private IEnumerator CarryStart()
    {
        WaitForFixedUpdate wait = new WaitForFixedUpdate();

        // Index 0 is the starting point set by SetDestination, so travel begins toward index 1.
        int goalIndex = 1;

        while (true)
        {
            Vector3 dir = transform.position - destinationList[goalIndex];

            // A waypoint counts as reached within about 3.16 units, which is a squared distance of
            // 10.
            if (dir.sqrMagnitude <= 10)
            {
                float totalTime = 0;

                // For just over 4 seconds of physics steps, roughly 200 at a 0.02 s step, the ship
                // only turns toward the next waypoint and gets no acceleration.
                while(true)
                {
                    // The turn aims at the next waypoint; the last one has none, so it aims at itself.
                    dir = transform.position - destinationList[Mathf.Min(goalIndex + 1, destinationList.Count - 1)];
                    dir.y = 0;
                    dir.Normalize();

                    float angle = myMathf.GetAngleForward(-dir);
                    myShip.SetTargetAngle(angle);

                    totalTime += Time.fixedDeltaTime;

                    if(4 < totalTime)
                    {
                        break;
                    }

                    yield return wait;
                }

                ++goalIndex;

                // After the last waypoint the coroutine ends. Otherwise this step still steers
                // with the dir left by the turn loop, and the new goal is sought from the next
                // step.
                if (goalIndex == destinationList.Count)
                    break;
            }

            dir.y = 0;
            dir.Normalize();

            float degree = myMathf.GetAngleForward(-dir);
            myShip.SetTargetAngle(degree);
            myShip.Acceleration(1.0f);
            yield return wait;
        }
    }

    IEnumerator GuideArrowMove()
    {
        while (true)
        {
            // Scrolls left one texture width per second, and adding 1 below -1 keeps the offset
            // between -1 and 0. The Material itself is changed, so every renderer that uses it
            // scrolls too.
            guideMaterial.mainTextureOffset += new Vector2(-1, 0) * Time.deltaTime;

            if (guideMaterial.mainTextureOffset.x < -1)
            {
                guideMaterial.mainTextureOffset += new Vector2(1, 0);
            }

            yield return null;
        }
    }
}
