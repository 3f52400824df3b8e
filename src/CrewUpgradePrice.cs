using UnityEngine;

/// <summary>
/// Sheet asset loaded from Resources/Data/CrewUpgradePrice. Gold price of the next crew level, one
/// column per grade.
/// </summary>
public class CrewUpgradePrice : ScriptableObject
{
    public CrewUpgradePriceData[] dataArray;
}

[System.Serializable]
public class CrewUpgradePriceData
{
    public long Ranks;
    public long Ranka;
    public long Rankb;
    public long Rankc;
}
