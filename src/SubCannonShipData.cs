using UnityEngine;

/// <summary>
/// Sheet asset loaded from Resources/Data/SubCannonShipData. Cannon sub-ship stats per level (row =
/// level - 1).
/// </summary>
public class SubCannonShipData : ScriptableObject
{
    public SubCannonShipDataData[] dataArray;
}

[System.Serializable]
public class SubCannonShipDataData
{
    public int Level;
    public int Attack;
    public int Health;
    public float Firecooltime;
    public int Enemyhealth;
    public int Enemyattack;
}
