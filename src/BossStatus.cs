using UnityEngine;

/// <summary>
/// One boss of a map file. bossKey ("Boss_{cube}_{world}_{n}") is also its clear flag key;
/// bossLevel is 1-based and picks the MainShipData row.
/// </summary>
[System.Serializable]
public class BossStatus
{
    public string bossKey = "";
    public EBoss bossType;
    public int bossLevel = 1;
    public Vector3 position;
    public Quaternion rotation;
}
