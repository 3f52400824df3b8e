/*
 * Copies an environment object's world position, rotation and local scale between its transform
 * and an EnvironmentStatus.
 */
using UnityEngine;

public class MapEnvironmentObject : MonoBehaviour
{
    public EnvironmentStatus status;
    public EnvironmentStatus GetStatus()
    {
        // Writes the current transform into the stored status before returning that same status.
        status.position = transform.position;
        status.rotation = transform.rotation;
        status.scale = transform.localScale;
        return status;
    }
    public void SetStatus(EnvironmentStatus status)
    {
        this.status = status;
        this.transform.position = this.status.position;
        this.transform.localScale = this.status.scale;
        this.transform.rotation = status.rotation;
    }
}
