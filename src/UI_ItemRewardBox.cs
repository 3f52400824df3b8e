/*
 * Shows one reward-box slot whose countdown lives in CoolTimeManager under a per-slot key. SetData
 * stores a RewardBoxStatus and starts that timer if the key is missing. RefreshStatus switches the
 * slot between three views: empty, counting and openable. While counting, LateUpdate redraws the
 * price, fill and time text each frame, and hands back to RefreshStatus when the time runs out.
 * Slot 0 is the free box built in Awake; opening it restarts its timer, while opening any other
 * slot clears its saved entry and leaves it empty. OpenNow spends diamonds to end the wait, and
 * ShowAdsMinus10Min cuts ten minutes.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

public class UI_ItemRewardBox : MonoBehaviour
{
    /// <summary>
    /// Slot 0 is the free box. Any other slot N maps to rewardBoxStatus[N - 1] in Open, and names
    /// the timer key, so slot 3 uses "RewardBoxSlot_3".
    /// </summary>
    public int boxSlotNumber = 1;

    /// <summary>
    /// Null means the slot is empty: RefreshStatus then shows the needClear view, and SetData sets
    /// it to null for a NONE box.
    /// </summary>
    public RewardBoxStatus myData { get; private set; }
    public string MyCoolTimeKey => $"RewardBoxSlot_{boxSlotNumber}";

    [Header("images")] [SerializeField] private Image boxImage = null;
    [SerializeField] private Image backgroundImage = null;
    [SerializeField] private Image fillImage = null;

    [Header("texts")] [SerializeField] private Text leftTimeText = null;
    [SerializeField] private Text openNowDiaPriceText = null;
    [SerializeField] private Text levelText = null;

    [Header("gameobjects")] [SerializeField]
    private GameObject openObj = null;

    [SerializeField] private GameObject openNowObj = null;
    [SerializeField] private GameObject needClearObj = null;
    [SerializeField] private GameObject showAdsBtnObj = null;

    [Header("sprites")] [SerializeField] private Sprite normalSprite = null;
    [SerializeField] private Sprite canOpenSprite = null;
    [SerializeField] private Sprite bronzeSprite = null;
    [SerializeField] private Sprite silverSprite = null;
    [SerializeField] private Sprite goldSprite = null;
    [SerializeField] private Sprite blackSprite = null;

    /// <summary>
    /// Diamond cost of opening now, recomputed every frame in LateUpdate while counting; OpenNow
    /// charges the last value computed.
    /// </summary>
    private int price;
    private bool isLeftCooltime; // 남은 시간이 0.0001초라도 더 있으면 true

    void Awake()
    {
        // Only the free slot makes its own data here; other slots stay null until SetData gives
        // them one.
        if (boxSlotNumber == 0)
        {
            myData = new RewardBoxStatus();
            myData.boxType = ERewardBox.NONE;
        }

        boxImage.color = Color.white;
    }

    void OnEnable()
    {
        RefreshStatus();
    }

    /// <summary>
    /// Every object is hidden first, then the one that fits the state is shown. With data and no
    /// time left the box is openable; with time left the open-now button and fill bar show and
    /// LateUpdate starts ticking; with no data only needClearObj shows and the box image is hidden.
    /// </summary>
    public void RefreshStatus()
    {
        if (myData != null)
        {
            TimeSpan ts = CoolTimeManager.GetLeftCoolTime(MyCoolTimeKey);

            openObj.SetActive(false);
            openNowObj.SetActive(false);
            needClearObj.SetActive(false);
            boxImage.gameObject.SetActive(true);
            if (levelText)
            {
                levelText.gameObject.SetActive(true);
            }

            if (ts.TotalSeconds <= 0)
            {
                backgroundImage.sprite = canOpenSprite;
                openObj.SetActive(true);
                isLeftCooltime = false;
                fillImage.gameObject.SetActive(false);

                if (showAdsBtnObj)
                {
                    showAdsBtnObj.SetActive(false);
                }
            }
            else
            {
                // Only slot 0 sets the ad button here: it shows until isWatchedFreeBoxAds is set
                // by AdsSuccess. Other slots leave the ad button as it was.
                if (boxSlotNumber == 0)
                {
                    if (!PlayerInfo.Instance.myData.isWatchedFreeBoxAds)
                    {
                        showAdsBtnObj.SetActive(true);
                    }
                    else
                    {
                        showAdsBtnObj.SetActive(false);
                    }
                }

                openNowObj.SetActive(true);
                isLeftCooltime = true;
                backgroundImage.sprite = normalSprite;
                fillImage.gameObject.SetActive(true);
            }
        }
        else
        {
            if (levelText)
            {
                levelText.gameObject.SetActive(false);
            }

            fillImage.gameObject.SetActive(false);
            isLeftCooltime = false;
            backgroundImage.sprite = normalSprite;

            openObj.SetActive(false);
            openNowObj.SetActive(false);
            needClearObj.SetActive(true);
            boxImage.gameObject.SetActive(false);
        }
    }

    void LateUpdate()
    {
        if (!isLeftCooltime)
        {
            return;
        }

        TimeSpan ts = CoolTimeManager.GetLeftCoolTime(MyCoolTimeKey);

        // One diamond per started minute: 125 s left gives 125 / 60 = 2.08, cast to 2, plus 1 = 3
        // diamonds, and 59 s left gives 1 diamond.
        price = (int) (ts.TotalSeconds / 60) + 1;
        if (openNowDiaPriceText)
        {
            openNowDiaPriceText.text = Numbering.Convert(price);
        }

        // The full duration for the box type; the fill is time left over full time, so with 1800 s
        // full and 450 s left the bar shows 0.25, shrinking toward 0.
        int boxTimes = 0;
        switch (myData.boxType)
        {
            case ERewardBox.NONE:
                boxTimes = ConstValue.rewardFreeBoxTime;
                break;
            case ERewardBox.BRONZE:
                boxTimes = ConstValue.rewardBoxBronzeTime;
                break;
            case ERewardBox.SILVER:
                boxTimes = ConstValue.rewardBoxSilverTime;
                break;
            case ERewardBox.GOLD:
                boxTimes = ConstValue.rewardBoxGoldTime;
                break;
            case ERewardBox.BLACK:
                boxTimes = ConstValue.rewardBoxBlackTime;
                break;
        }

        double percent = ts.TotalSeconds / boxTimes;
        fillImage.fillAmount = (float) percent;

        // Only Hours is used, not days, and the parts are not zero-padded, so 65 s left shows as
        // "1:5".
        if (ts.Hours > 0)
        {
            leftTimeText.text = string.Format("{0}:{1}:{2}", ts.Hours, ts.Minutes, ts.Seconds);
        }
        else
        {
            leftTimeText.text = string.Format("{0}:{1}", ts.Minutes, ts.Seconds);
        }

        // When time runs out, the flag stops further ticks and RefreshStatus swaps to the openable
        // view.
        if (ts.TotalSeconds <= 0)
        {
            isLeftCooltime = false;
            RefreshStatus();
        }
    }

    /// <summary>
    /// SetItem and the popup's Open read myData before the non-free branch sets it to null, so that
    /// order must stay. Slot 0 then restarts its timer for its type's full time (NONE uses
    /// rewardFreeBoxTime). Other slots delete their timer, reset the saved entry to NONE at level 1
    /// and save, and the final RefreshStatus shows them empty.
    /// </summary>
    public void Open()
    {
        UI_Manager.Instance.ui_itemBoxPopup.gameObject.SetActive(true);
        if (boxSlotNumber == 0)
        {
            UI_Manager.Instance.ui_itemBoxPopup.SetIsFreeBox(true);
        }
        else
        {
            UI_Manager.Instance.ui_itemBoxPopup.SetIsFreeBox(false);
        }

        UI_Manager.Instance.ui_itemBoxPopup.SetItem(myData);
        UI_Manager.Instance.ui_itemBoxPopup.Open(myData.boxType);

        if (boxSlotNumber == 0)
        {
            int boxTimes = 0;
            switch (myData.boxType)
            {
                case ERewardBox.NONE:
                    boxTimes = ConstValue.rewardFreeBoxTime;
                    break;
                case ERewardBox.BRONZE:
                    boxTimes = ConstValue.rewardBoxBronzeTime;
                    break;
                case ERewardBox.SILVER:
                    boxTimes = ConstValue.rewardBoxSilverTime;
                    break;
                case ERewardBox.GOLD:
                    boxTimes = ConstValue.rewardBoxGoldTime;
                    break;
                case ERewardBox.BLACK:
                    boxTimes = ConstValue.rewardBoxBlackTime;
                    break;
            }

            CoolTimeManager.AddCooltimeSecondFromNow(MyCoolTimeKey, boxTimes);
        }
        else
        {
            CoolTimeManager.DeleteCoolTime(MyCoolTimeKey);
            // Slot numbers start at 1 while the saved array starts at 0, so slot 1 writes entry 0.
            PlayerInfo.Instance.myData.rewardBoxStatus[boxSlotNumber - 1].boxType = ERewardBox.NONE;
            PlayerInfo.Instance.myData.rewardBoxStatus[boxSlotNumber - 1].level = 1;
            myData = null;
            PlayerInfo.Instance.SaveData();
        }

        RefreshStatus();
    }

    /// <summary>
    /// Affordability is judged against price as last set by LateUpdate. A player short of diamonds
    /// is sent to tab 2 of the in-app shop.
    /// </summary>
    public void OpenNow()
    {
        var ts = CoolTimeManager.GetLeftCoolTime(MyCoolTimeKey);

        if (PlayerInfo.Instance.myData.diamond >= price)
        {
            // Ending the timer now makes the time left zero, so the RefreshStatus below shows the box
            // as openable, and the kept key stops SetData restarting it after a reload.
            CoolTimeManager.AddCooltimeSecondFromNow(MyCoolTimeKey, 0);
            AudioManager.Instance.PlaySFX("use_diamond");
            PlayerInfo.Instance.AddMoney(EMonenyType.diamond, -price, true, 0, 0.5f);

            // RefreshStatus sees no time left, clears isLeftCooltime and shows the openable view
            // before the analytics event.
            RefreshStatus();

            // Only the four paid types log an event; a NONE box logs nothing.
            switch (myData.boxType)
            {
                case ERewardBox.BLACK:
                    GoogleAnalyticsV3.instance.LogEvent("다이아 사용", "상자 즉시오픈", "블랙", 1);
                    break;
                case ERewardBox.BRONZE:
                    GoogleAnalyticsV3.instance.LogEvent("다이아 사용", "상자 즉시오픈", "브론즈", 1);
                    break;
                case ERewardBox.GOLD:
                    GoogleAnalyticsV3.instance.LogEvent("다이아 사용", "상자 즉시오픈", "골드", 1);
                    break;
                case ERewardBox.SILVER:
                    GoogleAnalyticsV3.instance.LogEvent("다이아 사용", "상자 즉시오픈", "실버", 1);
                    break;
            }
        }
        else
        {
            UI_Manager.Instance.inappObj.gameObject.SetActive(true);
            UI_Manager.Instance.inappObj.TabOpen(2);
        }
    }

    /// <summary>
    /// With ads removed the reward is given at once. Otherwise it is given only in the
    /// rewarded-video callback, while the analytics event is logged right after the ad is
    /// requested.
    /// </summary>
    public void ShowAdsMinus10Min()
    {
        if ((bool)PlayerInfo.Instance.myData.isRemoveADS)
        {
            AdsSuccess();
            return;
        }
        
        MoPubAdManager.Instance.ShowRewardedVideo(() =>
        {
            AdsSuccess();
        });
        GoogleAnalyticsV3.instance.LogEvent("광고", "광고 본 횟수", "무료상자 단축", 1);
    }

    /// <summary>
    /// Takes ten minutes off the time left and sets the timer again from now: 25 min left becomes
    /// 900 s. The flag set and saved here is the one RefreshStatus reads to hide the ad button on
    /// slot 0.
    /// </summary>
    private void AdsSuccess()
    {
        var ts = CoolTimeManager.GetLeftCoolTime(MyCoolTimeKey);
        var timeMinus = new TimeSpan(0, 10, 0);
        var resultTimeSpan = ts.Subtract(timeMinus);
        CoolTimeManager.AddCooltimeSecondFromNow(MyCoolTimeKey, (int) resultTimeSpan.TotalSeconds);
        PlayerInfo.Instance.myData.isWatchedFreeBoxAds = true;
        PlayerInfo.Instance.SaveData();
        RefreshStatus();
    }

    /// <summary>
    /// A NONE box empties the slot. Otherwise the level text and sprite follow the type, and the
    /// timer starts only if the key is new, so a reload keeps a running or finished countdown. A
    /// filled slot is not redrawn here; the view updates on OnEnable or the next RefreshStatus.
    /// </summary>
    public void SetData(RewardBoxStatus boxData)
    {
        int boxTimes = 0;
        
        myData = boxData;
        if (myData.boxType == ERewardBox.NONE)
        {
            myData = null;
            RefreshStatus();
            return;
        }

        levelText.text = "Lv." + myData.level;
        
        switch (boxData.boxType)
        {
            case ERewardBox.BRONZE:
                boxTimes = ConstValue.rewardBoxBronzeTime;
                boxImage.sprite = bronzeSprite;
                break;
            case ERewardBox.SILVER:
                boxTimes = ConstValue.rewardBoxSilverTime;
                boxImage.sprite = silverSprite;
                break;
            case ERewardBox.GOLD:
                boxTimes = ConstValue.rewardBoxGoldTime;
                boxImage.sprite = goldSprite;
                break;
            case ERewardBox.BLACK:
                boxTimes = ConstValue.rewardBoxBlackTime;
                boxImage.sprite = blackSprite;
                break;
        }

        if (!CoolTimeManager.HaveKey(MyCoolTimeKey))
        {
            CoolTimeManager.AddCooltimeSecondFromNow(MyCoolTimeKey, boxTimes);
        }
    }
}
