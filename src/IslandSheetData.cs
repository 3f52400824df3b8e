using UnityEngine;

/// <summary>
/// Sheet asset loaded from Resources/Data/IslandSheetData. Reward and enemy level range of each
/// island (row = islandId).
/// </summary>
public class IslandSheetData : ScriptableObject
{
    public IslandSheetDataData[] dataArray;
}

[System.Serializable]
public class IslandSheetDataData
{
    public long Gold;
    public int Diamond;
    public int Skillcrewid;
    public int Crewgrade;
    public int Crewcount;
    public int Enemylevelmin;
    public int Enemylevelmax;
}
