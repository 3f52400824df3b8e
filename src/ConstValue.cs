/// <summary>
/// Game-wide tuning values.
/// </summary>
public static class ConstValue
{
    // 함선 최대 레벨: 100 레벨씩 10 티어, 시트는 1000 줄
    public const int ShipLevelMax = 1000;

    #region 보상 상자 (초 단위)
    // Free box 30 min, then bronze < silver < gold < black. All stay under a day, since the slot
    // timer shows no days.
    public const int rewardFreeBoxTime = 1800;
    public const int rewardBoxBronzeTime = 900;
    public const int rewardBoxSilverTime = 3600;
    public const int rewardBoxGoldTime = 10800;
    public const int rewardBoxBlackTime = 28800;
    #endregion

    #region 보상 상자 확률
    // Drop chance out of 10000: 3% per kill, plus 0.5% for every kill since the last box.
    public const int rewardBoxGeneratePercent = 300;
    public const int rewardBoxBonusPercent = 50;

    // Box grade bands on a 10,000,000 scale: base + main-ship level * bonus. Normal enemies at
    // level 1 give silver 15%, gold 3%, black 0.3%; at level 1000 silver 25%, gold 8%, black 1.3%.
    public const int rewardBoxSilverPercent = 1500000;
    public const int rewardBoxSilverBonusPercent = 1000;
    public const int rewardBoxGoldPercent = 300000;
    public const int rewardBoxGoldBonusPercent = 500;
    public const int rewardBoxBlackPercent = 30000;
    public const int rewardBoxBlackBonusPercent = 100;

    // Elite and Bomber always drop a box, with better bands: silver 30%, gold 10%, black 2% at
    // level 1; silver 50%, gold 20%, black 5% at level 1000.
    public const int rewardBoxEliteSilverPercent = 3000000;
    public const int rewardBoxEliteSilverBonusPercent = 2000;
    public const int rewardBoxEliteGoldPercent = 1000000;
    public const int rewardBoxEliteGoldBonusPercent = 1000;
    public const int rewardBoxEliteBlackPercent = 200000;
    public const int rewardBoxEliteBlackBonusPercent = 300;
    #endregion

    #region 섬
    // IslandSheetData 행 수 = 섬 개수
    public const int islandCount = 10;

    // Cleared islands needed for 4, 5, 6 and 7 sub-ship slots (3 before that).
    public const int island_clear_4 = 2;
    public const int island_clear_5 = 4;
    public const int island_clear_6 = 6;
    public const int island_clear_7 = 8;
    #endregion

    // Formation slots a ship can be placed in: up to 7 sub-ships from islands plus 2 from the
    // subship crew skill. The line prefab must hold at least this many points.
    public const int Line_Max = 9;

    // Cannon reach in world units; enemies close in to 5 units inside it before fighting.
    public const float CannonRange = 35f;

    // Seconds for a full heal from 0 HP while docked (main ship, sub-ships).
    public const float HealthRegenerationTime = 600f;
    public const float HealthRegenerationTimeSub = 300f;

    // 바다 높이: 포탄이 이 높이 아래로 내려가면 물에 빠진 것으로 처리
    public const float floorHeight = 0f;
}
