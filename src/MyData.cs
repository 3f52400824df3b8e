/*
 * Holds the player's saved state: purchase and sound flags, resource counts, current selections,
 * event timers, reward-box progress and notification flags. It is marked Serializable so its
 * public fields, including the lists, can be serialized as one object, and the initializers give
 * the values a newly constructed instance starts with.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class MyData
{
    /// <summary>
    /// ObscuredBool, ObscuredLong and ObscuredInt keep their values encoded in memory and convert
    /// implicitly from plain literals, so these defaults read like ordinary bools and numbers.
    /// </summary>
    public ObscuredBool isRemoveADS = false;

    public ObscuredBool isCoinDouble = false;

    public ObscuredBool isSoundOn = true;

    public ObscuredBool isMusicOn = true;

    public ObscuredLong gold = 0;

    public ObscuredLong fish = 0;

    public ObscuredLong wood = 0;

    public ObscuredLong iron = 0;

    public ObscuredLong diamond = 0;

    public ObscuredInt mainShipLevel = 1;

    public ObscuredInt reserveShipCount = 0;

    public ObscuredInt selectedCubeNum = 1;

    public ObscuredInt selectedWorldNum = 1;

    public ObscuredInt selectedIslandId = 0;

    public ObscuredInt selectedFormationNum = 0;

    public ObscuredInt selectedFlagId = 0;

    public ObscuredInt resurrectionTicket = 0;

    public ObscuredBool isWatchDieAskPopup = false;

    public ObscuredBool isGetDouble = false;

    public bool isWatchedFreeBoxAds;

    public int destinationIslandId = -1;

    public float tornadoEventTotalTime;

    public float ghostEventTotalTime;

    public int myBestStage;

    public int lastLeftHp;

    public bool isHaveThirdRewardBoxSlot;

    public int rewardboxBonusPercentCount;

    public bool isWatchedTutorial;

    public bool isShowIntro;

    public bool isChangeLanguage;

    public int canUseSkillCount;

    public SystemLanguage selectedLanguage;

    public bool isTodayPackCanBuy;

    public bool isRefreshTodayPack;

    public int todayPackRefreshCount;

    public ESailor todaySelectedLegendarySailor;

    public int lastConnectedMonth;

    public int lastConnectedDay;

    public bool isBuyStarter;

    public bool isBuyIntermediate;

    public bool isBuyExpert;

    /// <summary>
    /// A fixed array of three slots; because RewardBoxStatus is a class, each slot is null until
    /// something assigns it.
    /// </summary>
    public RewardBoxStatus[] rewardBoxStatus = new RewardBoxStatus[3];

    /// <summary>
    /// Starts as an empty list rather than null, so items can be added without creating it first.
    /// </summary>
    public List<RewardBoxStatus> storeGetRewardBoxList = new List<RewardBoxStatus>();

    public List<EGrade> storeCardList = new List<EGrade>();

    public ObscuredBool isHaveSettingNotification;

    public ObscuredBool isHaveMessageNotification;

    public ObscuredBool isHaveInventoryNotification;

    public ObscuredBool isHaveCrewNotification;

    public ObscuredBool isHaveEagle;

    public ObscuredBool isHavePirrot;
}
