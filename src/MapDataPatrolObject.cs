/*
 * Holds a patrol route for map data. SetData turns a PatrolStatus into child waypoint objects, and
 * AddCourse, run from the component's context menu, appends one more waypoint.
 */
using System.Collections.Generic;

using UnityEngine;

public class MapDataPatrolObject : MonoBehaviour
{
    public EShipType shipType;
    public PatrolStatus patrolStatus;
    public List<Transform> coruseList = new List<Transform>();
    [ContextMenu("AddNewCourse")]
    public void AddCourse()
    {
        if(coruseList != null)
        {
            GameObject course = new GameObject(string.Concat("Course ", coruseList.Count));
            if(coruseList.Count != 0)
            {
                // A new waypoint starts on top of the previous one, so it can be dragged from
                // there; the first one starts at the world origin.
                course.transform.position = coruseList[coruseList.Count - 1].position;
            }
            course.transform.SetParent(transform);
            coruseList.Add(course.transform);
        }
    }

    public void SetData(PatrolStatus status)
    {
        this.patrolStatus = status;
        shipType = patrolStatus.enemyType;
        // The list is emptied, then one child per stored point is created and named by its index.
        coruseList.Clear();

        transform.position = status.startPosition;
        transform.rotation = status.startRotation;

        for(int i = 0; i < patrolStatus.patrolCourseList.Count; i++)
        {
            GameObject course = new GameObject(string.Concat("Course ", i));
            course.transform.position = patrolStatus.patrolCourseList[i];
            course.transform.SetParent(transform);
            coruseList.Add(course.transform);
        }
    }
    private void Awake()
    {
        
    }
}
