using UnityEngine;

/// <summary>
/// Sheet asset loaded from Resources/Data/SubFishShipData. Fishing boat stats per level (row =
/// level - 1).
/// </summary>
public class SubFishShipData : ScriptableObject
{
    public SubFishShipDataData[] dataArray;
}

[System.Serializable]
public class SubFishShipDataData
{
    public int Level;
    public int Attack;
    public int Health;
}
