using UnityEngine;

/// <summary>
/// Sheet asset loaded from Resources/Data/SubGuideShipData. Guide sub-ship stats per level (row =
/// level - 1).
/// </summary>
public class SubGuideShipData : ScriptableObject
{
    public SubGuideShipDataData[] dataArray;
}

[System.Serializable]
public class SubGuideShipDataData
{
    public int Level;
    public int Attack;
    public int Health;
    public float Firecooltime;
    public int Enemyhealth;
    public int Enemyattack;
}
