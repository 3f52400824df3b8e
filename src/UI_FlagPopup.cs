/*
 * Runs a flag shop with a preview ship. On Awake it builds one UI_FlagSlot per flag and a
 * level-one ship model whose Flag component shows the previewed flag. A slot click comes back
 * through SelectedThis, which equips an owned flag at once or opens the ask popup for an unowned
 * one. Buy then pays with diamonds or counts a watched ad, and BuySuccess equips the flag, saves
 * and closes the popup. selectedFlagSlot is the state shared by these steps and by LateUpdate,
 * which counts down the per-flag ad cooldown; Cancel clears it and restores the equipped flag on
 * the model.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UI_FlagPopup : MonoBehaviour
{
    [SerializeField] private GameObject flagSlotSrc;
    private List<UI_FlagSlot> flagSlotList = new List<UI_FlagSlot>();
    [SerializeField] private Transform flagGridTrans;
    [SerializeField] private GameObject askPopup;
    [SerializeField] private UI_FlagSlot askFlagSlot;
    [SerializeField] private Transform shipModelPositionTrans;
    [SerializeField] private GameObject[] btnObjs;
    [SerializeField] private Text needIslandText;
    [SerializeField] private Text[] abilityTexts;
    [SerializeField] private GameObject adsTimeObj;
    [SerializeField] private GameObject buyObj;
    [SerializeField] private Button buyButton;
    [SerializeField] private Text timeText;
    /// <summary>
    /// Indexes into FlagManager's flagList, giving the order in which slots are created in the
    /// grid.
    /// </summary>
    private List<int> orderList = new List<int>();

    Flag shipFlag;
    GameObject modelObj;
    /// <summary>
    /// The flag last clicked and not yet cancelled. It persists across disable and enable so
    /// OnEnable can restore that flag's ad timer.
    /// </summary>
    private UI_FlagSlot selectedFlagSlot;

    private int uiLayer;

    private void Awake()
    {
        // Must run before the slot loop below, which iterates orderList.
        OrderInit();
        uiLayer = LayerMask.NameToLayer("UI");
        needIslandText.gameObject.SetActive(false);
        var data = ShipDataManager.Instance.GetMainData(EShipMain.LEVEL_01);
        modelObj = GameObject.Instantiate(data.modelSrc, shipModelPositionTrans);
        modelObj.transform.localScale = Vector3.one;
        modelObj.transform.localRotation = Quaternion.identity;
        modelObj.transform.localPosition = Vector3.zero;

        // Every child of the model is moved to the UI layer; the layer decides which cameras'
        // culling masks include the model.
        var children = modelObj.GetComponentsInChildren<Transform>();
        foreach (var child in children)
        {
            child.gameObject.layer = uiLayer;
        }
        shipFlag = modelObj.GetComponentInChildren<Flag>();

        List<FlagInfo> flagInfoList = FlagManager.Instance.flagList;
        // Entries of orderList reach 35, so flagList needs at least 36 entries.
        for (int i = 0; i < orderList.Count; i++)
        {
            var slotObj = Instantiate(flagSlotSrc, flagGridTrans);
            var slot = slotObj.GetComponent<UI_FlagSlot>();
            slot.SetFlagData(flagInfoList[orderList[i]]);
            slot.popupManager = this;
            flagSlotList.Add(slot);
        }

    }
    private void OnEnable()
    {
        // Puts the equipped flag back on the preview model, replacing whatever flag was previewed
        // when the popup was last closed.
        if (FlagManager.Instance.GetFlagInfo(PlayerInfo.Instance.myData.selectedFlagId, out FlagInfo info))
        {
            shipFlag.SetFlag(info.flagMaterial);
        }

        if (selectedFlagSlot != null)
        {
            var type = selectedFlagSlot.myData.priceType;
            switch (type)
            {
                case EFlagPriceType.ADS:
                    buyObj.SetActive(false);
                    // For an ad-priced flag, the buy button shows only once its cooldown has run
                    // out; otherwise the timer shows.
                    if (CoolTimeManager.GetLeftCoolTime("ADSFLAGCOOLTIME" + selectedFlagSlot.myData.id).TotalSeconds <= 0)
                    {
                        adsTimeObj.SetActive(false);
                        buyObj.SetActive(true);
                    }
                    else
                    {
                        adsTimeObj.SetActive(true);
                        buyObj.SetActive(false);
                    }
                    break;
            }
        }

        Refresh();
    }

    private void LateUpdate()
    {
        if (selectedFlagSlot == null)
        {
            return;
        }
        // The countdown runs only while the timer object is shown.
        if (adsTimeObj.activeSelf)
        {
            var leftTime = CoolTimeManager.GetLeftCoolTime("ADSFLAGCOOLTIME" + selectedFlagSlot.myData.id);
            int leftSec = (int)leftTime.TotalSeconds;
            if (leftSec > 0)
            {
                // Seconds are shown as mm:ss; for example, 125 left shows "02:05".
                timeText.text = $"{leftSec / 60:D2}:{leftSec % 60:D2}";
                return;
            }
            else
            {
                // At zero the timer swaps back to the buy button and re-enables it.
                adsTimeObj.SetActive(false);
                buyObj.SetActive(true);
                buyButton.enabled = true;
                return;
            }

        }

    }

    public void SelectedThis(UI_FlagSlot slot)
    {
        // Clicking the equipped flag does nothing.
        if (PlayerInfo.Instance.myData.selectedFlagId == slot.myData.id) return;

        selectedFlagSlot = slot;
        // The preview changes before the ownership check, so an unowned flag is shown on the model
        // while the ask popup is open.
        shipFlag.SetFlag(slot.myData.flagMaterial);
        if (PlayerInfo.Instance.IsHaveFlag(slot.myData.id))
        {
            PlayerInfo.Instance.myData.selectedFlagId = slot.myData.id;
            GameManager.Instance.playerShipController.ChangeFlag(PlayerInfo.Instance.myData.selectedFlagId);
            PlayerInfo.Instance.SaveData();
            Refresh();
        }
        else
        {
            askFlagSlot.SetFlagData(selectedFlagSlot.myData);

            switch (selectedFlagSlot.myData.priceType)
            {
                // Island-priced flags cannot be bought here: the buttons are hidden and progress
                // such as "Island (3/5)" is shown instead.
                case EFlagPriceType.ISLAND:

                    foreach (var btnObj in btnObjs)
                    {
                        btnObj.SetActive(false);
                    }
                    needIslandText.gameObject.SetActive(true);
                    needIslandText.text = string.Format("Island ({0}/{1})", PlayerInfo.Instance.ClearIslandCount,
                        selectedFlagSlot.myData.price);

                    break;
                default:
                    foreach (var btnObj in btnObjs)
                    {
                        btnObj.SetActive(true);
                    }
                    needIslandText.gameObject.SetActive(false);
                    break;
            }
            askPopup.SetActive(true);
        }
    }

    private void ReturnEquippedFlag()
    {
        FlagInfo info;
        if (FlagManager.Instance.GetFlagInfo(PlayerInfo.Instance.myData.selectedFlagId, out info))
        {
            shipFlag.SetFlag(info.flagMaterial);
        }
    }

    public void Buy()
    {
        // Uses the flag chosen in SelectedThis; the switch has no ISLAND case.
        switch (selectedFlagSlot.myData.priceType)
        {
            case EFlagPriceType.DIAMOND:
                // With too few diamonds, nothing happens and the popup stays open.
                if (PlayerInfo.Instance.myData.diamond >= selectedFlagSlot.myData.price)
                {
                    PlayerInfo.Instance.AddMoney(EMonenyType.diamond, -selectedFlagSlot.myData.price);
                    AudioManager.Instance.PlaySFX("use_diamond"); 
                    BuySuccess();
                    GoogleAnalyticsV3.instance.LogEvent("다이아 사용", "깃발 구매","깃발 구매", 1);
                }
                break;
            case EFlagPriceType.ADS:
                // Players with ad removal get the reward at once, without a video.
                if (PlayerInfo.Instance.myData.isRemoveADS)
                {
                    ShowAdsSuccess();
                    break;
                }
                // ShowAdsSuccess is passed as the callback, so the view counts only when the ad
                // manager calls it back.
                MoPubAdManager.Instance.ShowRewardedVideo(ShowAdsSuccess);
                GoogleAnalyticsV3.instance.LogEvent("광고", "광고 본 횟수","깃발", 1);
                break;
        }
    }

    private void ShowAdsSuccess()
    {        
        AudioManager.PlayButtonClick();
        int count = PlayerInfo.Instance.GetFlagAdsCount(selectedFlagSlot.myData.id);
        count++;
        PlayerInfo.Instance.SetFlagAdsCount(selectedFlagSlot.myData.id, count);
        // The next view waits out the same cool time as the store's free-diamond ad (601 s shows
        // as 10:01); OnEnable and LateUpdate read this key.
        CoolTimeManager.AddCooltimeSecondFromNow("ADSFLAGCOOLTIME" + selectedFlagSlot.myData.id, 601);
        // price is the number of views needed; for example, with a price of 3 the third view
        // completes the purchase.
        if (count >= selectedFlagSlot.myData.price)
        {
            BuySuccess();
        }
        else
        {
            adsTimeObj.SetActive(true);
            buyObj.SetActive(false);
            askFlagSlot.Refresh();
            Refresh();
        }
    }

    void BuySuccess()
    {
        // The selection is stored first because BuyFlag and ChangeFlag both read selectedFlagId.
        PlayerInfo.Instance.myData.selectedFlagId = selectedFlagSlot.myData.id;
        PlayerInfo.Instance.BuyFlag(PlayerInfo.Instance.myData.selectedFlagId);
        shipFlag.SetFlag(selectedFlagSlot.myData.flagMaterial);
        GameManager.Instance.playerShipController.ChangeFlag(PlayerInfo.Instance.myData.selectedFlagId);
        PlayerInfo.Instance.SaveData();

        askPopup.GetComponent<PopupAction>().Close();
        Refresh();

        FlagManager.Instance.RefreshFlagAbility();
    }

    public void Cancel()
    {
        // Clearing the selection stops the LateUpdate countdown, and the next OnEnable skips
        // restoring the ad timer.
        selectedFlagSlot = null;
        askPopup.GetComponent<PopupAction>().Close();
        ReturnEquippedFlag();
    }

    private void Refresh()
    {

        foreach (var slot in flagSlotList)
            slot.Refresh();

        // Recomputed before reading, so the texts include a flag that was just bought.
        FlagManager.Instance.RefreshFlagAbility();

        // abilityTexts needs four entries, ordered attack, cooltime, acceleration, rotation.
        abilityTexts[0].text = FlagManager.Instance.AbilityAttack.ToString("F1") + "%";
        abilityTexts[1].text = FlagManager.Instance.AbilityCoolTime.ToString("F1") + "%";
        abilityTexts[2].text = FlagManager.Instance.AbilityAcceleration.ToString("F1") + "%";
        abilityTexts[3].text = FlagManager.Instance.AbilityRotation.ToString("F1") + "%";
    }

    private void OrderInit()
    {
        orderList.Add(0);
        orderList.Add(34);
        orderList.Add(9);
        orderList.Add(27);
        orderList.Add(32);
        orderList.Add(26);
        orderList.Add(24);
        orderList.Add(31);
        orderList.Add(15);
        orderList.Add(6);
        orderList.Add(10);
        orderList.Add(11);
        orderList.Add(2);
        orderList.Add(20);
        orderList.Add(21);
        orderList.Add(16);
        orderList.Add(8);
        orderList.Add(19);
        orderList.Add(28);
        orderList.Add(4);
        orderList.Add(33);
        orderList.Add(35);
        orderList.Add(30);
        orderList.Add(17);
        orderList.Add(23);
        orderList.Add(14);
        orderList.Add(25);
        orderList.Add(1);
        orderList.Add(22);
        orderList.Add(12);
        orderList.Add(5);
        orderList.Add(3);
        orderList.Add(7);
        orderList.Add(29);
        orderList.Add(13);
        orderList.Add(18);
    }
}
