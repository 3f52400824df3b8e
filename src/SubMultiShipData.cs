using UnityEngine;

/// <summary>
/// Sheet asset loaded from Resources/Data/SubMultiShipData. Multi sub-ship stats per level (row =
/// level - 1).
/// </summary>
public class SubMultiShipData : ScriptableObject
{
    public SubMultiShipDataData[] dataArray;
}

[System.Serializable]
public class SubMultiShipDataData
{
    public int Level;
    public int Attack;
    public int Health;
    public float Firecooltime;
    public int Enemyhealth;
    public int Enemyattack;
}
