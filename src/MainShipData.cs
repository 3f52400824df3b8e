using UnityEngine;

/// <summary>
/// Sheet asset loaded from Resources/Data/MainShipData. Main-ship stats per level (row = level -
/// 1); enemies of the main-ship kinds and bosses read it too.
/// </summary>
public class MainShipData : ScriptableObject
{
    public MainShipDataData[] dataArray;
}

[System.Serializable]
public class MainShipDataData
{
    public int Level;
    public int Attack;
    public int Health;
    public float Firecooltime;
    public int Enemyhealth;
    public float Levelfactor;
    public float Acceleration;
    public float Rotatepersec;
}
