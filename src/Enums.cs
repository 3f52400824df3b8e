/// <summary>
/// Every ship kind. Unity stores these as ints in the inspector lists, the map JSON and the saves,
/// and ToString() is part of the save keys ("Ship_{type}_Level", "{type}_isNew") and cooldown keys,
/// so values and names must not change.
/// 1..13 are the types that the generator and the cloud save loop over (for i = 1; i &lt; 14):
/// the ten player sub-ships plus the three enemy types that share the main-ship sheet.
/// Main is 0, the default of an unset field. MAIN (the main-ship upgrade row) and WhaleShiDae
/// (a fleet leader in spawn lists) stay outside 1..13. END is the "none" marker.
/// </summary>
public enum EShipType
{
    Main = 0,

    // 보조배
    Normal = 1,
    Rapid = 2,
    Cannon = 3,
    Gas = 4,
    Guide = 5,
    Multi = 6,
    Repair = 7,
    Fishing = 8,
    SuicideBomb = 9,
    Harpoon = 10,

    // 적 전용 (주력함 시트 사용)
    Elite = 11,
    Bomber = 12,
    Ghost = 13,

    WhaleShiDae = 14,
    MAIN = 15,
    END = 16,
}

/// <summary>
/// Sub-ship model tier: level / 100 + 1, clamped to 1..10.
/// </summary>
public enum EShipSub
{
    LEVEL_01 = 1,
    LEVEL_02 = 2,
    LEVEL_03 = 3,
    LEVEL_04 = 4,
    LEVEL_05 = 5,
    LEVEL_06 = 6,
    LEVEL_07 = 7,
    LEVEL_08 = 8,
    LEVEL_09 = 9,
    LEVEL_10 = 10,
}

/// <summary>
/// Main-ship model tier; the values line up with EShipSub and with tiers 1 to 10.
/// </summary>
public enum EShipMain
{
    LEVEL_01 = 1,
    LEVEL_02 = 2,
    LEVEL_03 = 3,
    LEVEL_04 = 4,
    LEVEL_05 = 5,
    LEVEL_06 = 6,
    LEVEL_07 = 7,
    LEVEL_08 = 8,
    LEVEL_09 = 9,
    LEVEL_10 = 10,
}

/// <summary>
/// Every sailor. Values 0 to COUNT - 1 are all real sailors, and each one needs a SailorBaseData
/// entry in SailorDataManager. Sheet column Skillcrewid holds these numbers (0 means no fixed crew).
/// The three legendary groups used by the daily pack (meteor..windblast, unlimitSubship..
/// SubshipGenerateFast, healthDown..timeIsGold) must stay consecutive. END is the "none" marker.
/// </summary>
public enum ESailor
{
    // C 등급
    crew_c_01 = 0,
    crew_c_02 = 1,
    crew_c_03 = 2,
    crew_c_04 = 3,
    crew_c_05 = 4,
    crew_c_06 = 5,
    crew_c_07 = 6,
    crew_c_08 = 7,

    // B 등급
    crew_b_01 = 8,
    crew_b_02 = 9,
    crew_b_03 = 10,
    crew_b_04 = 11,
    crew_b_05 = 12,
    crew_b_06 = 13,
    crew_b_07 = 14,
    crew_b_08 = 15,

    // A 등급
    crew_a_01 = 16,
    crew_a_02 = 17,
    crew_a_03 = 18,
    crew_a_04 = 19,

    // S 등급
    crew_s_01 = 20,
    crew_s_02 = 21,
    crew_s_03 = 22,
    crew_s_04 = 23,

    // 인앱 전용 S 등급 (뽑기 대상 아님)
    boatswain_s_inappp = 24,

    // 전설 (스킬 선원)
    skill_meteor = 25,
    skill_spark = 26,
    skill_windblast = 27,
    skill_avoidEnvironment = 28,
    skill_unlimitSubship = 29,
    skill_SubshipGenerateFast = 30,
    skill_healthDown = 31,
    skill_timeIsGold = 32,

    COUNT = 33,
    END = 34,
}

public enum ESailorAbility
{
    ATTACK,
    COOLTIME,
    ACCELERATION,
    ROTATION,
    PASSIVE,
    ACTIVE_SPECIAL,
    ACTIVE_TIME,
    Skill_Meteor,
    Skill_Spark,
    Skill_Windblast,
    Skill_AvoidEnvironment,
    Skill_SubshipUnLimit,
    Skill_SubshipSpawnTime,
    Skill_EnemyHealthDown,
    Skill_TimeIsGold,
}

/// <summary>
/// Sailor grade; the sheet column Crewgrade holds these numbers (0..3).
/// </summary>
public enum EGrade
{
    cClass = 0,
    bClass = 1,
    aClass = 2,
    sClass = 3,
}

public enum EMonenyType
{
    gold,
    diamond,
    fish,
    wood,
    iron,
}

/// <summary>
/// NONE is the free box and also marks an empty slot.
/// </summary>
public enum ERewardBox
{
    NONE = 0,
    BRONZE = 1,
    SILVER = 2,
    GOLD = 3,
    BLACK = 4,
}

public enum ELayerType
{
    Player,
    Enemy,
}

public enum ECombatStyle
{
    Nothing,
    Rush,
    LootAt,
    Vertical,
}

public enum EDamageType
{
    NORMAL,
    CRITICAL,
    HITME,
}

public enum EFlagPriceType
{
    DIAMOND,
    ADS,
    ISLAND,
}

/// <summary>
/// Island prefab kinds (IslandDataManager); the map JSON stores these numbers.
/// </summary>
public enum EIsland
{
    Island_BLANK = 0,
    Island_01 = 1,
    Island_02 = 2,
    Island_03 = 3,
    Island_04 = 4,
    Island_05 = 5,
    Island_06 = 6,
}

public enum ELine
{
    LineType_01,
}

public enum EPosition
{
    TOP,
    BOTTOM,
    LEFT,
    RIGHT,
}

/// <summary>
/// Rock prefab kinds (IslandDataManager); the map JSON stores these numbers.
/// </summary>
public enum ERock
{
    Rock_01 = 0,
    Rock_02 = 1,
    Rock_03 = 2,
    Rock_04 = 3,
}

/// <summary>
/// OnCall must stay 0: new sailors are created without setting a status.
/// </summary>
public enum ESailorStatus
{
    OnCall = 0,
    Explore = 1,
}

/// <summary>
/// WAIT must stay 0 so an unset enemy idles.
/// </summary>
public enum EShipMoveType
{
    WAIT = 0,
    PATROL = 1,
}

public enum EWeatherType
{
    NORMAL,
    RAIN,
}

/// <summary>
/// One value per boss class; the map JSON stores these numbers.
/// </summary>
public enum EBoss
{
    Kraken = 0,
    Tree = 1,
    Turtle = 2,
    Shark = 3,
    Siren = 4,
    IslandBoss = 5,
}

/// <summary>
/// Map environment prefab kinds; EnvironmentDataManager's list is kept in this order and the map
/// JSON stores these numbers.
/// </summary>
public enum EEnvironment
{
    Bush = 0,
    Sunken = 1,
    Fog = 2,
    Tornado = 3,
    Flyingfish = 4,
    GhostStatue = 5,
}

public enum BillboardAxis
{
    FORWARD,
    BACK,
    LEFT,
    RIGHT,
    UP,
    DOWN,
}

public enum LanguageMode
{
    AUTO,
    MANUAL,
}

public enum ShipState
{
    Follow,
    Combat,
}

public enum EItemBoxSlotType
{
    Money,
    Crew,
}
