using UnityEngine;

/// <summary>
/// Sheet asset loaded from Resources/Data/SubNormalShipData. Normal sub-ship stats per level (row =
/// level - 1).
/// </summary>
public class SubNormalShipData : ScriptableObject
{
    public SubNormalShipDataData[] dataArray;
}

[System.Serializable]
public class SubNormalShipDataData
{
    public int Level;
    public int Attack;
    public int Health;
    public float Firecooltime;
    public int Enemyhealth;
    public int Enemyattack;
}
