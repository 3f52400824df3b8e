/// <summary>
/// One reward line of the world map island popup.
/// </summary>
[System.Serializable]
public class IslandRewardData
{
    public EMonenyType rewardType;
    public long rewardValue;
}
