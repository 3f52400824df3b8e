/*
 * Runs an in-game store screen that pauses the game while open, sells diamond-priced items through
 * a shared confirmation popup and starts real-money purchases through IapManager. Opening the
 * screen saves and zeroes Time.timeScale, refreshes sold-out and lock states from
 * PlayerInfo.Instance.myData and fills the chest reward labels. A SelectX call stores the price,
 * item type and count in fields that Buy then reads to grant the item and charge diamonds. Every
 * LateUpdate also drives a free-diamond cooldown timer and a daily legendary pack: a random sailor
 * is rolled once a day, can be re-rolled for diamonds at a doubling price, and is granted by
 * OpenSelectedLegend.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using System;

public class UI_Store : MonoBehaviour
{
    [SerializeField]
    CanvasGroup[] panelCanvsGroups;
    [SerializeField]
    Image[] tabButtons;
    [SerializeField]
    GameObject popupObj;
    [SerializeField]
    Button buyButton;
    [SerializeField]
    Transform[] meshModelObjs;
    [SerializeField]
    GameObject[] popupObjects;
    [SerializeField]
    GameObject goldboxPack;
    [SerializeField]
    GameObject blackboxPack;
    [SerializeField]
    GameObject goldbox5Pack;
    [SerializeField]
    GameObject blackbox5Pack;
    [SerializeField]
    GameObject cardsPackObj;
    [SerializeField]
    GameObject cardaPackObj;
    [SerializeField]
    GameObject cardbPackObj;
    [SerializeField]
    GameObject cardcPackObj;
    [SerializeField]
    GameObject resurrectionX5Obj;
    [SerializeField]
    GameObject resurrectionX10Obj;
    [SerializeField]
    Text diaPriceText;

    [ContextMenu("test")]
    void timetest()
    {
        Debug.Log(System.DateTime.Now.Month);
        Debug.Log(System.DateTime.Now.Day);
        Debug.Log(System.DateTime.Now.TimeOfDay);
        Debug.Log(System.DateTime.Now.ToLocalTime());
        Debug.Log(System.DateTime.Now.Date);
    }

    #region 다이아 광고
    /// <summary>
    /// Cooldown key passed to CoolTimeManager for the rewarded free-diamond button.
    /// </summary>
    const string FREE_DIAMOND = "KEY_FREEDIA";

    [Header("===================경계선===================")]
    [Header("=================다이아광고==================")]
    [SerializeField]
    GameObject freeDiaCanObj;
    [SerializeField]
    GameObject freeDiaCantObj;
    [SerializeField]
    Button freeDiaButton;
    [SerializeField]
    Text timeText;

    #endregion

    [Header("=================sold out==================")]
    [SerializeField]
    GameObject parrotObj;
    [SerializeField]
    GameObject eagleObj;
    [SerializeField]
    GameObject blackBirdObj;

    [SerializeField]
    GameObject parrotSoldObj;
    [SerializeField]
    GameObject eagleSoldObj;
    [SerializeField]
    GameObject blackBirdSoldObj;
    [SerializeField]
    GameObject removeSoldObj;


    [Header("=================pack==================")]
    [SerializeField]
    GameObject birdPackObj;

    [SerializeField]
    Button btnToday;
    [SerializeField]
    GameObject lockToday;

    [SerializeField]
    Button btnStarter;
    [SerializeField]
    GameObject soldOutStarter;

    [SerializeField]
    Button btnInter;
    [SerializeField]
    GameObject lockInter;
    [SerializeField]
    GameObject soldOutInter;

    [SerializeField]
    Button btnExpert;
    [SerializeField]
    GameObject lockExpert;
    [SerializeField]
    GameObject soldOutExpert;


    [Header("=================box data==================")]
    [SerializeField]
    StoreBoxData[] goldX5;
    [SerializeField]
    StoreBoxData[] blackboxX5;
    [SerializeField]
    StoreBoxData[] blackboxData;
    [SerializeField]
    StoreBoxData[] goldboxData;

    [SerializeField]
    GameObject restoreBtn;

    /// <summary>
    /// Time scale in effect when the store was enabled, put back by Close.
    /// </summary>
    float beforeTimeScale;

    /// <summary>
    /// Per-ship-level reward table loaded in Awake and indexed by GetBoxData.
    /// </summary>
    RewardBoxData rewardData;

    /// <summary>
    /// Display strings for one chest offer, filled by GetBoxData and copied into StoreBoxData
    /// labels.
    /// </summary>
    private struct BoxPackageInfo
    {
        public string goldStr;
        public string diaStr;
        public string crewStr;
    }


    /// <summary>
    /// Kind of diamond purchase waiting in the popup; Buy switches on it.
    /// </summary>
    enum EStoreItemType
    {
        BlackChest,
        GoldChest,
        Resurrection,
        CardC,
        CardB,
        CardA,
        CardS
    }

    /// <summary>
    /// Awake runs before OnEnable, so rewardData is loaded before OnEnable calls GetBoxData with
    /// it.
    /// </summary>
    private void Awake()
    {
        diaPriceText.font = LanguageManager.Instance.getLanguageFont();

        if(rewardData == null)
        {
            rewardData = Resources.Load<RewardBoxData>("Data/RewardBoxData");
        }
    }

    /// <summary>
    /// Shows the store: hides the restore button, pauses the game, sets the free-diamond state,
    /// refreshes packs and fills all four chest label groups.
    /// </summary>
    private void OnEnable()
    {
        restoreBtn.SetActive(false);

        // Time.timeScale is saved before zeroing so Close can put it back; each enable should be
        // paired with a Close, because a second enable before Close would save 0.
        beforeTimeScale = Time.timeScale;
        Time.timeScale = 0;

        // FreeDiamondCheck must run before the first LateUpdate, which only counts down while
        // freeDiaCantObj is active.
        FreeDiamondCheck();



        Refresh();

        // Each chest label group gets the same strings from GetBoxData, which depend on the
        // current ship level, so labels stay current only because they are rebuilt on every
        // enable.
        BoxPackageInfo infoGoldX5 = GetBoxData(ERewardBox.GOLD, 5);
        foreach (var item in goldX5)
        {
            item.crewText.text = infoGoldX5.crewStr;
            item.diaText.text = infoGoldX5.diaStr;
            item.goldText.text = infoGoldX5.goldStr;
        }

        BoxPackageInfo infoGold = GetBoxData(ERewardBox.GOLD, 1);
        foreach (var item in goldboxData)
        {
            item.crewText.text = infoGold.crewStr;
            item.diaText.text = infoGold.diaStr;
            item.goldText.text = infoGold.goldStr;
        }

        BoxPackageInfo infoBlackX5 = GetBoxData(ERewardBox.BLACK, 5);
        foreach (var item in blackboxX5)
        {
            item.crewText.text = infoBlackX5.crewStr;
            item.diaText.text = infoBlackX5.diaStr;
            item.goldText.text = infoBlackX5.goldStr;
        }

        BoxPackageInfo infoBlack = GetBoxData(ERewardBox.BLACK, 1);
        foreach (var item in blackboxData)
        {
            item.crewText.text = infoBlack.crewStr;
            item.diaText.text = infoBlack.diaStr;
            item.goldText.text = infoBlack.goldStr;
        }
    }      

    /// <summary>
    /// Recomputes purchase, sold-out and legendary pack state; it is public so it can be called
    /// after a purchase while the store is open.
    /// </summary>
    public void Refresh()
    {
        // Price must be set before the pack refresh, because RefreshLegendaryPack compares
        // diamonds against refreshPrice.
        RefreshSoldOut();        

        SetLegendPackRefreshPrice();
        RefreshLegendDataPack();
    }

    /// <summary>
    /// Mirrors ownership flags in myData onto the store widgets.
    /// </summary>
    void RefreshSoldOut()
    {
        #region 팩 구매 여부
        // The three pack tiers unlock in sequence: buying the starter unlocks the intermediate
        // button, and buying the intermediate unlocks the expert one.
        if(PlayerInfo.Instance.myData.isBuyStarter)
        {
            btnStarter.gameObject.SetActive(false);
            soldOutStarter.SetActive(true);

            lockInter.SetActive(false);
            // A locked tier keeps its button visible but turns off the Button component, so it
            // stays on screen without taking clicks.
            btnInter.enabled = true;
        }
        else
        {
            btnStarter.gameObject.SetActive(true);
            soldOutStarter.SetActive(false);

            lockInter.SetActive(true);
            btnInter.enabled = false;
        }

        if(PlayerInfo.Instance.myData.isBuyIntermediate)
        {
            btnInter.gameObject.SetActive(false);
            soldOutInter.SetActive(true);

            lockExpert.SetActive(false);
            btnExpert.enabled = true;
        }
        else
        {
            btnInter.gameObject.SetActive(true);
            soldOutInter.SetActive(false);

            lockExpert.SetActive(true);
            btnExpert.enabled = false;
        }

        if(PlayerInfo.Instance.myData.isBuyExpert)
        {
            btnExpert.gameObject.SetActive(false);
            soldOutExpert.SetActive(true);
        }
        else
        {
            btnExpert.gameObject.SetActive(true);
            soldOutExpert.SetActive(false);
        }
        #endregion
       

        // Each bird offer shows either its buy object or its sold-out object, never both, because
        // the two take opposite values of the same flag.
        parrotObj.SetActive(!PlayerInfo.Instance.myData.isHavePirrot);
        eagleObj.SetActive(!PlayerInfo.Instance.myData.isHaveEagle);
        blackBirdObj.SetActive(!PlayerInfo.Instance.myData.isHaveThirdRewardBoxSlot);

        parrotSoldObj.SetActive(PlayerInfo.Instance.myData.isHavePirrot);
        eagleSoldObj.SetActive(PlayerInfo.Instance.myData.isHaveEagle);
        blackBirdSoldObj.SetActive(PlayerInfo.Instance.myData.isHaveThirdRewardBoxSlot);
        removeSoldObj.SetActive(PlayerInfo.Instance.myData.isRemoveADS);

        bool allBuyBird = (PlayerInfo.Instance.myData.isHavePirrot) || (PlayerInfo.Instance.myData.isHaveEagle) || (PlayerInfo.Instance.myData.isHaveThirdRewardBoxSlot);

        birdPackObj.SetActive(!allBuyBird);
    }

    /// <summary>
    /// Per-frame work: hides models above a height limit, ticks the free-diamond countdown, updates
    /// the midnight countdown texts and runs the daily legendary pack reset.
    /// </summary>
    void LateUpdate()
    {
        #region 캐릭터 입 보는 문제
        foreach (var item in meshModelObjs)
        {
            // SetActive is called only when the state actually changes, so models that are already
            // in the right state are not toggled every frame.
            if (item.position.y > 119.3f)
            {
                if (item.gameObject.activeSelf)
                    item.gameObject.SetActive(false);
            }
            else
            {
                if (!item.gameObject.activeSelf)
                    item.gameObject.SetActive(true);
            }
        }
        #endregion

        #region 다이아 에드워드
        // The countdown only runs while the waiting object is shown; once the cooldown ends,
        // FreeDiamondCheck hides it and this branch stops.
        if (freeDiaCantObj.activeSelf)
        {
            TimeSpan time = CoolTimeManager.GetLeftCoolTime(FREE_DIAMOND);
            double totalSecond = time.TotalSeconds;

            if(totalSecond > 0)
            {
                // Example: 601 seconds left gives m = 10 and s = 1, shown as "10:01".
                int m = (int)(totalSecond / 60f);
                int s = (int)(totalSecond % 60f);

                timeText.text = string.Format("{0:D2}:{1:D2}", m, s);
            }
            else
            {
                FreeDiamondCheck();
            }
        }
        #endregion

        #region 전설팩 시간        

        // Next local midnight is built from tomorrow's year, month and day with a zero time, so t
        // is always under one day and t.Hours is enough for the text.
        DateTime targetDay = DateTime.Now.AddDays(1);
        DateTime midnight = new DateTime(targetDay.Year, targetDay.Month, targetDay.Day);
        TimeSpan t = midnight.Subtract(DateTime.Now);
        string leftTime = string.Format("{0}:{1:D2}:{2:D2}", t.Hours, t.Minutes, t.Seconds);
                
        foreach (var item in todayLeftTimeText)
        {
            item.text = leftTime;
            item.font = LanguageManager.Instance.getLanguageFont();
        }

        // The daily reset runs once the date differs from the last connected day (t itself always
        // targets the next midnight, so it never reaches zero). It makes the pack buyable again,
        // clears the reroll count so the price goes back to its base, forces a new roll and saves.
        if (PlayerInfo.Instance.myData.lastConnectedDay != DateTime.Now.Day)
        {
            PlayerInfo.Instance.myData.isTodayPackCanBuy = true;
            PlayerInfo.Instance.myData.todayPackRefreshCount = 0;
            PlayerInfo.Instance.myData.isRefreshTodayPack = true;
            PlayerInfo.Instance.myData.todayPackRefreshCount = 0;
            PlayerInfo.Instance.myData.lastConnectedMonth = DateTime.Now.Month;
            PlayerInfo.Instance.myData.lastConnectedDay = DateTime.Now.Day;


            SetLegendPackRefreshPrice();
            RefreshLegendDataPack(true);

            PlayerInfo.Instance.SaveData();
        }
        #endregion
    }

    /// <summary>
    /// Sets the free-diamond widgets from the cooldown: either the claimable object with the button
    /// enabled, or the waiting object with the button disabled.
    /// </summary>
    void FreeDiamondCheck()
    {
        if(CoolTimeManager.GetLeftCoolTime(FREE_DIAMOND).TotalSeconds > 0)
        {
            freeDiaCanObj.SetActive(false);
            freeDiaCantObj.SetActive(true);                
            freeDiaButton.enabled = false;
        }
        else
        {

            freeDiaCanObj.SetActive(true);
            freeDiaCantObj.SetActive(false);
            freeDiaButton.enabled = true;
        }
    }

    /// <summary>
    /// Players who removed ads get the reward at once; everyone else gets FreeDiaSuccess only as
    /// the rewarded-video callback.
    /// </summary>
    public void FreeDiamond()
    {
        if(PlayerInfo.Instance.myData.isRemoveADS)
        {
            FreeDiaSuccess();
        }
        else
        {
            MoPubAdManager.Instance.ShowRewardedVideo(FreeDiaSuccess);

            GoogleAnalyticsV3.instance.LogEvent("광고", "광고 본 횟수", "무료 다이아", 1);
        }
    }

    /// <summary>
    /// Grants 5 diamonds, starts a 601-second cooldown and switches the widgets to the waiting
    /// state right away, so LateUpdate starts counting down on the next frame.
    /// </summary>
    void FreeDiaSuccess()
    {
        PlayerInfo.Instance.AddMoney(EMonenyType.diamond, 5, true);
        CoolTimeManager.AddCooltimeSecondFromNow(FREE_DIAMOND, 601);
        
        freeDiaCanObj.SetActive(false);
        freeDiaCantObj.SetActive(true);                
        freeDiaButton.enabled = false;
    }
    

    /// <summary>
    /// Restores the time scale saved in OnEnable.
    /// </summary>
    public void Close()
    {
        Time.timeScale = beforeTimeScale;
    }

    #region 상점 품목

    /// <summary>
    /// Resets the shared popup: every item object is hidden before the popup opens, and the caller
    /// then enables only its own item.
    /// </summary>
    void OpenPopup()
    {
        foreach (var item in popupObjects)
        {
            item.SetActive(false);
        }

        popupObj.SetActive(true);
    }

    /// <summary>
    /// Pending purchase state written by the SelectX methods and read by Buy; it holds whichever
    /// selection was made last.
    /// </summary>
    int priceDiamond;
    EStoreItemType itemType;
    int itemCount;

    /// <summary>
    /// Each SelectX method opens the popup with one item object, shows its diamond price and
    /// records type and count for Buy. Card packs cost 5, 10, 20 and 40.
    /// </summary>
    public void SelectCardC()
    {
        OpenPopup();
        cardcPackObj.SetActive(true);
        
        priceDiamond = 5;
        diaPriceText.text = priceDiamond.ToString();
        itemType = EStoreItemType.CardC;
        itemCount = 1;
    }

    public void SelectCardB()
    {
        OpenPopup();
        cardbPackObj.SetActive(true);

        priceDiamond = 10;
        diaPriceText.text = priceDiamond.ToString();
        itemType = EStoreItemType.CardB;
        itemCount = 1;
    }

    public void SelectCardA()
    {
        OpenPopup();
        cardaPackObj.SetActive(true);
        
        priceDiamond = 20;
        diaPriceText.text = priceDiamond.ToString();
        itemType = EStoreItemType.CardA;
        itemCount = 1;
    }

    public void SelectCardS()
    {
        OpenPopup();
        cardsPackObj.SetActive(true);

        priceDiamond = 40;
        diaPriceText.text = priceDiamond.ToString();
        itemType = EStoreItemType.CardS;
        itemCount = 1;
    }

    public void SelectGoldBoxPack()
    {
        OpenPopup();
        goldboxPack.SetActive(true);

        priceDiamond = 80;
        diaPriceText.text = priceDiamond.ToString();
        itemType = EStoreItemType.GoldChest;
        itemCount = 1;
    }

    /// <summary>
    /// Five gold chests cost 360 instead of 5 × 80 = 400; itemCount 5 makes Buy add five boxes.
    /// </summary>
    public void SelectGoldBoxPack5()
    {
        OpenPopup();
        goldbox5Pack.SetActive(true);

        priceDiamond = 360;
        diaPriceText.text = priceDiamond.ToString();
        itemType = EStoreItemType.GoldChest;
        itemCount = 5;
    }

    public void SelectBlackBoxPack()
    {
        OpenPopup();
        blackboxPack.SetActive(true);

        priceDiamond = 130;
        diaPriceText.text = priceDiamond.ToString();
        itemType = EStoreItemType.BlackChest;
        itemCount = 1;
    }

    /// <summary>
    /// Five black chests cost 600 instead of 5 × 130 = 650.
    /// </summary>
    public void SelectBlackBoxPack5()
    {
        OpenPopup();
        blackbox5Pack.SetActive(true);

        priceDiamond = 600;
        diaPriceText.text = priceDiamond.ToString();
        itemType = EStoreItemType.BlackChest;
        itemCount = 5;
    }

    /// <summary>
    /// Resurrection tickets: 10 for 80 or 5 for 45 diamonds; Buy adds itemCount to
    /// resurrectionTicket.
    /// </summary>
    public void SelectResurrection10()
    {
        OpenPopup();
        resurrectionX10Obj.SetActive(true);

        priceDiamond = 80;
        diaPriceText.text = priceDiamond.ToString();
        itemType = EStoreItemType.Resurrection;
        itemCount = 10;
    }
    public void SelectResurrection5()
    {
        OpenPopup();
        resurrectionX5Obj.SetActive(true);

        priceDiamond = 45;
        diaPriceText.text = priceDiamond.ToString();
        itemType = EStoreItemType.Resurrection;
        itemCount = 5;
    }

    /// <summary>
    /// Builds the label strings for count chests of the given type from the reward table row for
    /// the main ship level.
    /// </summary>
    BoxPackageInfo GetBoxData(ERewardBox box, int count)
    {
        BoxPackageInfo info;

        // Ship level 1 maps to row 0; level 0 or lower is clamped to row 0 as well.
        int index = Mathf.Clamp((int)PlayerInfo.Instance.myData.mainShipLevel - 1, 0, 999);
        long gold = rewardData.dataArray[index].Gold;
        int minDia = 0;
        int maxDia = 0;
        int crewNum = 0;
        switch (box)
        {
            case ERewardBox.GOLD:
                // Gold chests pay 8× the row's gold, 3–6 diamonds and 2 crew units; black chests
                // pay 12×, 5–10 and 3. Any other box type keeps the base gold and zero diamonds
                // and crew.
                gold *= 8;
                minDia = 3;
                maxDia = 6;
                crewNum = 2;
                break;
            case ERewardBox.BLACK:
                gold *= 12;
                minDia = 5;
                maxDia = 10;
                crewNum = 3;
                break;
            default:
                break;
        }

        // Example: a gold chest with count 5 and row gold G gives G × 8 × 5 = 40G gold, diamonds
        // "15-30" and crew 2 × 4 × 5 = 40.
        gold *= count;

        info.goldStr = Numbering.Convert(gold);
        info.diaStr = string.Format("{0}-{1}", minDia * count, maxDia * count);
        info.crewStr = (crewNum * 4 * count).ToString();

        return info;
    }

    /// <summary>
    /// Grants the pending item if the player has enough diamonds, then closes the popup and charges
    /// priceDiamond; otherwise closes the popup and switches to tab 2.
    /// </summary>
    public void Buy()
    {        
        if(DiaHaveCheck())
        {            
            switch (itemType)
            {
                case EStoreItemType.BlackChest:
                    // Each black chest adds one box at the front of storeGetRewardBoxList at the
                    // current ship level, plus one S-grade card at the front of storeCardList.
                    for (int i = 0; i < itemCount; i++)
                    {
                        RewardBoxStatus item = new RewardBoxStatus();
                        item.boxType = ERewardBox.BLACK;
                        item.level = (int)PlayerInfo.Instance.myData.mainShipLevel;
                        PlayerInfo.Instance.myData.storeGetRewardBoxList.Insert(0, item);
                        PlayerInfo.Instance.myData.storeCardList.Insert(0, EGrade.sClass);
                    }
                    UI_Manager.Instance.ui_storeGetCard.Refresh();
                    UI_Manager.Instance.ui_storeGetRewardBox.Refresh();
                    GoogleAnalyticsV3.instance.LogEvent("다이아 사", "스토어", "블랙박스패키지 x" + itemCount, 1);
                    break;
                case EStoreItemType.GoldChest:
                    // Gold chests work the same way but add an A-grade card with each box.
                    for (int i = 0; i < itemCount; i++)
                    {
                        RewardBoxStatus item = new RewardBoxStatus();
                        item.boxType = ERewardBox.GOLD;
                        item.level = (int)PlayerInfo.Instance.myData.mainShipLevel;
                        PlayerInfo.Instance.myData.storeGetRewardBoxList.Insert(0, item);
                        PlayerInfo.Instance.myData.storeCardList.Insert(0, EGrade.aClass);
                    }
                    UI_Manager.Instance.ui_storeGetCard.Refresh();
                    UI_Manager.Instance.ui_storeGetRewardBox.Refresh();
                    GoogleAnalyticsV3.instance.LogEvent("다이아 사", "스토어", "골드박스패키지 x" + itemCount, 1);
                    break;
                case EStoreItemType.Resurrection:
                    // Resurrection tickets are only added to the counter; no store list or panel
                    // is refreshed.
                    PlayerInfo.Instance.myData.resurrectionTicket += itemCount;
                    GoogleAnalyticsV3.instance.LogEvent("다이아 사", "스토어", "부활권 x" + itemCount, 1);
                    break;
                case EStoreItemType.CardA:
                    PlayerInfo.Instance.myData.storeCardList.Insert(0, EGrade.aClass);
                    UI_Manager.Instance.ui_storeGetCard.Refresh();
                    GoogleAnalyticsV3.instance.LogEvent("다이아 사", "스토어", "카드 A", 1);
                    break;
                case EStoreItemType.CardB:
                    PlayerInfo.Instance.myData.storeCardList.Insert(0, EGrade.bClass);
                    UI_Manager.Instance.ui_storeGetCard.Refresh();
                    GoogleAnalyticsV3.instance.LogEvent("다이아 사용", "스토어", "카드 B", 1);
                    break;
                case EStoreItemType.CardC:
                    PlayerInfo.Instance.myData.storeCardList.Insert(0, EGrade.cClass);
                    UI_Manager.Instance.ui_storeGetCard.Refresh();
                    GoogleAnalyticsV3.instance.LogEvent("다이아 사용", "스토어", "카드 C", 1);
                    break;
                case EStoreItemType.CardS:
                    PlayerInfo.Instance.myData.storeCardList.Insert(0, EGrade.sClass);
                    UI_Manager.Instance.ui_storeGetCard.Refresh();
                    GoogleAnalyticsV3.instance.LogEvent("다이아 사용", "스토어", "카드 S", 1);
                    break;
                default:
                    break;
            }

            popupObj.GetComponent<PopupAction>().Close();
            AudioManager.Instance.PlaySFX("use_diamond");
            // Diamonds are deducted after the grant by passing a negative amount to AddMoney.
            PlayerInfo.Instance.AddMoney(EMonenyType.diamond, -priceDiamond, true);
        }       
        else
        {
            popupObj.GetComponent<PopupAction>().Close();
            TabOpen(2);
         
        }
    }

    /// <summary>
    /// True when the diamond balance is at least priceDiamond, so an exact balance is enough.
    /// </summary>
    bool DiaHaveCheck()
    {
        if(PlayerInfo.Instance.myData.diamond >= priceDiamond)
        {
            return true;
        }
        return false;
    }
    #endregion

    /// <summary>
    /// Shows panel num and hides every other panel; a panel that is already active is left as it
    /// is, without a new fade.
    /// </summary>
    public void TabOpen(int num)
    {
        for (int i = 0; i < panelCanvsGroups.Length; i++)
        {
            if (i == num)
            {
                if (!panelCanvsGroups[i].gameObject.activeSelf)
                {
                    panelCanvsGroups[i].gameObject.SetActive(true);
                    // DOKill stops any earlier fade on this group before alpha is reset to 0.
                    panelCanvsGroups[i].DOKill();
                    panelCanvsGroups[i].alpha = 0;
                    // SetUpdate(true) makes the fade use unscaled time; without it the tween would
                    // not advance while OnEnable holds timeScale at 0.
                    panelCanvsGroups[i].DOFade(1, 0.2f).SetUpdate(true);
                }

            }
            else
            {
                if (panelCanvsGroups[i].gameObject.activeSelf)
                    panelCanvsGroups[i].gameObject.SetActive(false);
            }
        }

        for (int i = 0; i < tabButtons.Length; i++)
        {
            // The selected tab button is drawn opaque white and all others at alpha 128 of 255.
            if (i == num)
                tabButtons[i].color = Color.white;
            else
                tabButtons[i].color = myColor.GetColor(255, 255, 255, 128);
        }

        AudioManager.PlayButtonClick();
    }        

    /// <summary>
    /// Each BuyX method forwards one product id to IapManager.Instance.BuyProductID; none of them
    /// change store state in this class.
    /// </summary>
    public void BuyPackStarter()
    {
        IapManager.Instance.BuyProductID(IapManager.Instance.inapp_pack_starter);
    }

    public void BuyPackToday()
    {
        IapManager.Instance.BuyProductID(IapManager.Instance.inapp_pack_today);
    }

    public void BuyPackBirds()
    {
        IapManager.Instance.BuyProductID(IapManager.Instance.inapp_pack_birds);
    }

    public void BuyPackIntermediate()
    {
        IapManager.Instance.BuyProductID(IapManager.Instance.inapp_pack_inter);
    }

    public void BuyPackExpert()
    {
        IapManager.Instance.BuyProductID(IapManager.Instance.inapp_pack_expert);
    }

    public void BuyParrot()
    {
        IapManager.Instance.BuyProductID(IapManager.Instance.inapp_parrot);
    }

    public void BuyEagle()
    {
        IapManager.Instance.BuyProductID(IapManager.Instance.inapp_eagle);
    }

    public void BuyBlackBird()
    {
        IapManager.Instance.BuyProductID(IapManager.Instance.inapp_blackbird);
    }

    public void BuyRemoveAds()
    {
        IapManager.Instance.BuyProductID(IapManager.Instance.inapp_removeads);
    }
    
    public void BuyCrystal00()
    {
        IapManager.Instance.BuyProductID(IapManager.Instance.inapp_crystal_00);
    }

    public void BuyCrystal01()
    {
        IapManager.Instance.BuyProductID(IapManager.Instance.inapp_crystal_01);
    }

    public void BuyCrystal02()
    {
        IapManager.Instance.BuyProductID(IapManager.Instance.inapp_crystal_02);
    }

    public void BuyCrystal03()
    {
        IapManager.Instance.BuyProductID(IapManager.Instance.inapp_crystal_03);
    }

    public void BuyCrystal04()
    {
        IapManager.Instance.BuyProductID(IapManager.Instance.inapp_crystal_04);
    }

    public void BuyCrystal05()
    {
        IapManager.Instance.BuyProductID(IapManager.Instance.inapp_crystal_05);
    }
    
    #region 전설팩

    [SerializeField]
    Text[] refreshPriceText;
    /// <summary>
    /// Re-roll price in diamonds; 5 is the base and SetLegendPackRefreshPrice recomputes it from
    /// the daily re-roll count.
    /// </summary>
    int refreshPrice = 5;

    [SerializeField]
    Image selectedCharImage;
    [SerializeField]
    Image selectedCharBGImage;
    [SerializeField]
    Sprite meteorSprite;
    [SerializeField]
    Sprite sparkSprite;
    [SerializeField]
    Sprite windSprite;
    [SerializeField]
    Sprite avoidSprite;
    [SerializeField]
    Sprite unlimitSubSprite;
    [SerializeField]
    Sprite fastSpawnSprite;
    [SerializeField]
    Sprite healthDownSprite;
    [SerializeField]
    Sprite timeIsGoldSprite;

    /// <summary>
    /// Price is 5 doubled once per re-roll made today: counts 0, 1, 2 and 3 give 5, 10, 20 and 40.
    /// </summary>
    void SetLegendPackRefreshPrice()
    {
        refreshPrice = 5;
        for (int i = 0; i < PlayerInfo.Instance.myData.todayPackRefreshCount; i++)
        {
            refreshPrice *= 2;
        }

        foreach (var item in refreshPriceText)
        {
            item.text = refreshPrice.ToString();
        }
    }

    [SerializeField]
    Text legendCharNameText;
    [SerializeField]
    Text legendCharContentText;
    [SerializeField]
    Image legendCharSkillIcon;

    /// <summary>
    /// Countdown labels that LateUpdate fills with the time left until local midnight.
    /// </summary>
    [SerializeField]
    Text[] todayLeftTimeText;

    /// <summary>
    /// Paid re-roll: nothing happens without enough diamonds. Otherwise it makes the pack buyable
    /// again, charges the current price and raises the count so the next re-roll costs twice as
    /// much.
    /// </summary>
    public void RefreshLegendaryPack()
    {
        if(PlayerInfo.Instance.myData.diamond >= refreshPrice)
        {
            AudioManager.Instance.PlaySFX("use_diamond");
            if (!PlayerInfo.Instance.myData.isTodayPackCanBuy)
            {
                PlayerInfo.Instance.myData.isTodayPackCanBuy = true;
            }

            PlayerInfo.Instance.AddMoney(EMonenyType.diamond, -refreshPrice, true);
            PlayerInfo.Instance.myData.todayPackRefreshCount++;
            
            // Price is recomputed before the forced roll so the labels already show the next,
            // doubled price.
            SetLegendPackRefreshPrice();
            RefreshLegendDataPack(true);

            GoogleAnalyticsV3.instance.LogEvent("다이아 사용", "스토어", "전설팩 새로고침", 1);
        }
        
    }

    /// <summary>
    /// Sets the buy button and lock from isTodayPackCanBuy. It rolls a new sailor when none has
    /// been rolled today or when change is true, saves, and then draws the sailor's sprite, colours
    /// and localized texts.
    /// </summary>
    void RefreshLegendDataPack(bool change = false)
    {
        if (PlayerInfo.Instance.myData.isTodayPackCanBuy)
        {
            btnToday.enabled = true;
            lockToday.SetActive(false);
        }
        else
        {
            btnToday.enabled = false;
            lockToday.SetActive(true);
        }

        // The single bar evaluates both operands, so a roll happens when either the day's roll is
        // still missing or a roll was forced.
        if(!PlayerInfo.Instance.myData.isRefreshTodayPack | change)
        {
            int refreshCount = 0;
            const int MAX_REFRESH = 100;
            // Rolls up to 100 times until the result differs from the current sailor; if all 100
            // rolls match, the current sailor stays selected.
            while(refreshCount < MAX_REFRESH)
            {
                //random legend sailor
                ESailor rolledSailor = ESailor.END;
                float randValue = UnityEngine.Random.Range(0f, 100f);
                
                // Roughly 17.86% picks one of meteor through windblast, 10.71% avoidEnvironment,
                // 7.14% unlimitSubship through SubshipGenerateFast, and the remaining 64.29%
                // healthDown through timeIsGold.
                if(randValue < 17.86f)
                {
                    // The integer Random.Range excludes its upper bound, hence the + 1; picking
                    // from a range this way relies on the ESailor members between the two ends
                    // being consecutive.
                    rolledSailor = (ESailor)UnityEngine.Random.Range((int)ESailor.skill_meteor, (int)ESailor.skill_windblast + 1);
                }
                else if(randValue < 28.57f)
                {
                    rolledSailor = ESailor.skill_avoidEnvironment;
                }
                else if(randValue < 35.71f)
                {
                    rolledSailor = (ESailor)UnityEngine.Random.Range((int)ESailor.skill_unlimitSubship, (int)ESailor.skill_SubshipGenerateFast + 1);
                }
                else
                {
                    rolledSailor = (ESailor)UnityEngine.Random.Range((int)ESailor.skill_healthDown, (int)ESailor.skill_timeIsGold + 1);
                }

                if (rolledSailor != PlayerInfo.Instance.myData.todaySelectedLegendarySailor)
                {
                    PlayerInfo.Instance.myData.todaySelectedLegendarySailor = rolledSailor;
                    break;
                }

                refreshCount++;
            }                           

            PlayerInfo.Instance.myData.isRefreshTodayPack = true;            
        }
        
        // Saves on every call, including calls where nothing was rolled.
        PlayerInfo.Instance.SaveData();

        // Any sailor not listed here leaves the previous sprite in place.
        switch (PlayerInfo.Instance.myData.todaySelectedLegendarySailor)
        {
            case ESailor.skill_meteor:
                selectedCharImage.sprite = meteorSprite;
                break;
            case ESailor.skill_spark:
                selectedCharImage.sprite = sparkSprite;
                break;
            case ESailor.skill_windblast:
                selectedCharImage.sprite = windSprite;
                break;
            case ESailor.skill_avoidEnvironment:
                selectedCharImage.sprite = avoidSprite;
                break;
            case ESailor.skill_unlimitSubship:
                selectedCharImage.sprite = unlimitSubSprite;
                break;
            case ESailor.skill_SubshipGenerateFast:
                selectedCharImage.sprite = fastSpawnSprite;
                break;
            case ESailor.skill_healthDown:
                selectedCharImage.sprite = healthDownSprite;
                break;
            case ESailor.skill_timeIsGold:
                selectedCharImage.sprite = timeIsGoldSprite;
                break;
        }

        var blink = selectedCharBGImage.GetComponent<BlinkColorImage>();

        switch (PlayerInfo.Instance.myData.todaySelectedLegendarySailor)
        {
            case ESailor.skill_meteor:
            case ESailor.skill_avoidEnvironment:
            case ESailor.skill_unlimitSubship:
            case ESailor.skill_healthDown:
                selectedCharBGImage.color = myColor.GetColor(255, 0, 0, 255);
                blink.originalColor = myColor.GetColor(255, 0, 0, 255);
                blink.originalColor = myColor.GetColor(255, 0, 0, 70);
                break;
            case ESailor.skill_spark:
            case ESailor.skill_timeIsGold:
                selectedCharBGImage.color = myColor.GetColor(255, 255, 0, 255);
                blink.originalColor = myColor.GetColor(255, 255, 0, 255);
                blink.originalColor = myColor.GetColor(255, 255, 0, 70);
                break;
            case ESailor.skill_windblast:
                selectedCharBGImage.color = myColor.GetColor(186, 0, 255, 255);
                blink.originalColor = myColor.GetColor(186, 0, 255, 255);
                blink.originalColor = myColor.GetColor(186, 0, 255, 70);
                break;
            case ESailor.skill_SubshipGenerateFast:
                selectedCharBGImage.color = myColor.GetColor(0, 239, 255, 255);
                blink.originalColor = myColor.GetColor(0, 239, 255, 255);
                blink.originalColor = myColor.GetColor(0, 239, 255, 70);
                break;
        }

        // Name and description come from the sailor's base data, are translated and get the
        // current language font.
        SailorBaseData legendData = SailorDataManager.Instance.GetSailorBaseData(PlayerInfo.Instance.myData.todaySelectedLegendarySailor);
        legendCharNameText.text = LanguageManager.Instance.translate(legendData.defaultName);
        legendCharNameText.font = LanguageManager.Instance.getLanguageFont();
                
        legendCharContentText.text = (LanguageManager.Instance.translate(legendData.contentId));         
        legendCharContentText.font = LanguageManager.Instance.getLanguageFont();
    }

    [SerializeField]
    CardGotchaAnim legendGotcha;

    /// <summary>
    /// Shows the card reveal for today's legendary sailor, tinted by ability type, and adds one of
    /// that sailor to the inventory.
    /// </summary>
    public void OpenSelectedLegend()
    {
        legendGotcha.gameObject.SetActive(true);
        ESailor type = PlayerInfo.Instance.myData.todaySelectedLegendarySailor;        
        MySailorInventory inventory = MyInventoryDataManager.Instance.GetMySailorData(type);

        SailorBaseData baseData = SailorDataManager.Instance.GetSailorBaseData(type);

        // Ability types not listed fall back to purple.
        switch (baseData.abilityType)
        {           
            case ESailorAbility.Skill_Meteor:
            case ESailorAbility.Skill_AvoidEnvironment:
            case ESailorAbility.Skill_SubshipUnLimit:
            case ESailorAbility.Skill_EnemyHealthDown:
                legendGotcha.SetRed();
                break;
            case ESailorAbility.Skill_Spark:
            case ESailorAbility.Skill_TimeIsGold:
                legendGotcha.SetYellow();
                break;
            case ESailorAbility.Skill_Windblast:
                legendGotcha.SetPurple();
                break;
            case ESailorAbility.Skill_SubshipSpawnTime:
                legendGotcha.SetGreen();
                break;
            default:
                legendGotcha.SetPurple();
                break;
        }
        
        // The card is set up with the inventory entry fetched before AddSailor runs, so it
        // reflects the state before this sailor is added.
        legendGotcha.SetCardData(inventory);
        MyInventoryDataManager.Instance.AddSailor(type, 1);
    }
    #endregion   
    
    /// <summary>
    /// Forwards a purchase restore request to IapManager.
    /// </summary>
    public void Restore()
    {
        IapManager.Instance.RestorePurchases();
    }
}
