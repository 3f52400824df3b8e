using UnityEngine;

/// <summary>
/// Sheet asset loaded from Resources/Data/SubRepairShipData. Repair ship stats per level (row =
/// level - 1).
/// </summary>
public class SubRepairShipData : ScriptableObject
{
    public SubRepairShipDataData[] dataArray;
}

[System.Serializable]
public class SubRepairShipDataData
{
    public int Level;
    public int Attack;
    public int Health;
}
