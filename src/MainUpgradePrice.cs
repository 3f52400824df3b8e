using UnityEngine;

/// <summary>
/// Sheet asset loaded from Resources/Data/MainUpgradePrice. Gold price of the next main-ship level.
/// </summary>
public class MainUpgradePrice : ScriptableObject
{
    public MainUpgradePriceData[] dataArray;
}

[System.Serializable]
public class MainUpgradePriceData
{
    public long Gold;
}
