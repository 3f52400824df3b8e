using System;

/// <summary>
/// 보상 받는 상자 단계
/// </summary>
[Serializable]
public class RewardBoxStatus
{
    /// <summary>
    /// Parameterless constructor kept so the serializer can build an instance before filling its
    /// fields.
    /// </summary>
    public RewardBoxStatus()
    {

    }
    public RewardBoxStatus(ERewardBox box, int lev)
    {
        boxType = box;
        level = lev;
    }
    public ERewardBox boxType;      // 보상박스 타입
    /// <summary>
    /// Level is tracked per box, so the same box type can sit at different levels.
    /// </summary>
    public int level;               // 보상 박스 별 레벨
}
