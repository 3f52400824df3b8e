using UnityEngine;

/// <summary>
/// Sheet asset loaded from Resources/Data/SubSucideShipData. Suicide-bomb sub-ship stats per level
/// (row = level - 1); this sheet has no fire cooldown.
/// </summary>
public class SubSucideShipData : ScriptableObject
{
    public SubSucideShipDataData[] dataArray;
}

[System.Serializable]
public class SubSucideShipDataData
{
    public int Level;
    public int Attack;
    public int Health;
    public int Enemyhealth;
    public int Enemyattack;
}
