using UnityEngine;

/// <summary>
/// One rock of a map file. The misspelt rockRotaion is the field name stored in the map JSON.
/// </summary>
[System.Serializable]
public class RockStatus
{
    public ERock rockType;
    public Vector3 rockPosition;
    public Quaternion rockRotaion;
    public Vector3 rockLocalScale = Vector3.one;
    public bool isNotDrawWorldMap;
}
