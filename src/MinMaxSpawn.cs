/// <summary>
/// Serializable set of three integers that can be edited in the Unity inspector.
/// </summary>
[System.Serializable]
public class MinMaxSpawn
{
    public int minLevel;
    public int maxLevel;
    public int maxSpawnCount;
}
