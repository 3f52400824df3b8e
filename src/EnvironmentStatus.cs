using UnityEngine;

/// <summary>
/// One environment object (bush, wreck, fog ...) of a map file.
/// </summary>
[System.Serializable]
public class EnvironmentStatus
{
    public EEnvironment myType;
    public Vector3 position;
    public Quaternion rotation;
    public Vector3 scale = Vector3.one;
}
