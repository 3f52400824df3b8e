/*
 * Moves a rock's position, rotation and local scale between its transform and a RockStatus.
 */
using UnityEngine;

public class Rock : MonoBehaviour
{
    public RockStatus myStatus;
    public void SetStatus(RockStatus status)
    {
        transform.position = status.rockPosition;
        transform.rotation = status.rockRotaion;
        transform.localScale = status.rockLocalScale;
        // Only the world-map flag is copied into myStatus. rockType stays as set on this
        // component, and GetStatus reports that stored type.
        myStatus.isNotDrawWorldMap = status.isNotDrawWorldMap;
    }

    public RockStatus GetStatus()
    {
        RockStatus status = new RockStatus();
        status.rockPosition = transform.position;
        status.rockRotaion = transform.rotation;
        status.rockLocalScale = transform.localScale;
        status.rockType = myStatus.rockType;
        status.isNotDrawWorldMap = myStatus.isNotDrawWorldMap;

        return status;
    }
}
