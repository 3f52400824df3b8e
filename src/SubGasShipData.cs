using UnityEngine;

/// <summary>
/// Sheet asset loaded from Resources/Data/SubGasShipData. Gas sub-ship stats per level (row = level
/// - 1).
/// </summary>
public class SubGasShipData : ScriptableObject
{
    public SubGasShipDataData[] dataArray;
}

[System.Serializable]
public class SubGasShipDataData
{
    public int Level;
    public int Attack;
    public int Health;
    public float Firecooltime;
    public int Enemyhealth;
    public int Enemyattack;
}
