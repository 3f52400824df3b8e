using UnityEngine;

/// <summary>
/// Sheet asset loaded from Resources/Data/SubHarpoonShipData. Harpoon ship stats per level (row =
/// level - 1).
/// </summary>
public class SubHarpoonShipData : ScriptableObject
{
    public SubHarpoonShipDataData[] dataArray;
}

[System.Serializable]
public class SubHarpoonShipDataData
{
    public int Level;
    public int Attack;
    public int Health;
}
