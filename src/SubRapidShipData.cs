using UnityEngine;

/// <summary>
/// Sheet asset loaded from Resources/Data/SubRapidShipData. Rapid sub-ship stats per level (row =
/// level - 1).
/// </summary>
public class SubRapidShipData : ScriptableObject
{
    public SubRapidShipDataData[] dataArray;
}

[System.Serializable]
public class SubRapidShipDataData
{
    public int Level;
    public int Attack;
    public int Health;
    public float Firecooltime;
    public int Enemyhealth;
    public int Enemyattack;
}
