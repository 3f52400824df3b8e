using System.Collections.Generic;

/// <summary>
/// One gate of a map file: the world it leads to and the fleet that guards it.
/// </summary>
[System.Serializable]
public class GateStatus
{
    public int worldNum;
    public int enemyLevel = 1;
    public List<IslandSpawnData> enemySpawnList = new List<IslandSpawnData>();
}
