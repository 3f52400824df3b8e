using UnityEngine;

/// <summary>
/// Sheet asset loaded from Resources/Data/RewardBoxData. Base gold of a reward box by box level
/// (row = level - 1).
/// </summary>
public class RewardBoxData : ScriptableObject
{
    public RewardBoxDataData[] dataArray;
}

[System.Serializable]
public class RewardBoxDataData
{
    public long Gold;
}
