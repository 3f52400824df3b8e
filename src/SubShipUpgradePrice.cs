using UnityEngine;

/// <summary>
/// Sheet asset loaded from Resources/Data/SubShipUpgradePrice. Gold price of the next sub-ship
/// level.
/// </summary>
public class SubShipUpgradePrice : ScriptableObject
{
    public SubShipUpgradePriceData[] dataArray;
}

[System.Serializable]
public class SubShipUpgradePriceData
{
    public long Gold;
}
