using UnityEngine;

/// <summary>
/// Sheet asset loaded from Resources/Data/EnemyReward. Gold dropped by an enemy by its level (row =
/// level - 1).
/// </summary>
public class EnemyReward : ScriptableObject
{
    public EnemyRewardData[] dataArray;
}

[System.Serializable]
public class EnemyRewardData
{
    public long Normalgold;
}
