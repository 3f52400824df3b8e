/*
 * Runs the reward-box popup. It selects the free or paid box view and grants gold, diamonds and
 * sailors. It then shows one grid slot per reward, reveals the slots, and animates them flying to
 * the currency and crew icons before the popup closes. Call SetIsFreeBox, then SetItem, then Open,
 * and only after the popup is enabled: OnEnable clears the reward lists, and SetItem reads isFree.
 * Open passes ItemOpen to the box as a callback, and ItemOpen starts the timed reveal, which Skip
 * can cut short. Scaled time is frozen while the popup is active, so the tweens and waits here use
 * unscaled time.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UI_ItemBoxPopup : MonoBehaviour
{
    /// <summary>
    /// SetItem reads this to choose how gold is priced, and ItemOpenCoroutine reads it to choose
    /// the reveal style.
    /// </summary>
    public bool isFree { get; private set; }
    [SerializeField] private UI_ItemBox itemBox;
    [SerializeField] private UI_ItemBox freeItemBox;
    [SerializeField] private GameObject moneySrc;
    [SerializeField] private GameObject crewSrc;
    /// <summary>
    /// These are fixed slot containers indexed in step with the reward list. The manual layout
    /// positions up to seven of them.
    /// </summary>
    [SerializeField] private CanvasGroup[] gridSlots;
    [SerializeField] private CanvasGroup buttonCanvas;
    [SerializeField] private Button skipBtn;
    [SerializeField] private Button getButton;
    [SerializeField] private CanvasGroup getButtonCanvas;
    [SerializeField] private RectTransform gridRectTransform;
    /// <summary>
    /// SetIsFreeBox assigns this, and both Open and Skip use it, so SetIsFreeBox must run before
    /// either of them.
    /// </summary>
    private UI_ItemBox nowItemBox;
    /// <summary>
    /// These are the slot instances spawned by Open. Index i sits inside gridSlots[i], and Get
    /// relies on that pairing.
    /// </summary>
    private List<UI_ItemSlot> itemSlotList = new List<UI_ItemSlot>();
    private List<ItemSlotValue> itemListValueList = new List<ItemSlotValue>();

    [Header("etc")]
    [SerializeField] private GridLayoutGroup gridLayout;
    [SerializeField] private RectTransform gridRecttransform;
    [SerializeField] private RectTransform btnRecttransform;
    [SerializeField] private Text[] moneyTexts;
    [SerializeField] private Transform crewIconTrans;
    [SerializeField] private Transform goldIconTrans;
    [SerializeField] private Transform diaIconTrans;
    [SerializeField] private GameObject goldSrc;
    [SerializeField] private GameObject diaSrc;
    /// <summary>
    /// This table is loaded once, in Awake. Its rows are indexed by level minus one.
    /// </summary>
    private RewardBoxData rewardData;

    private void Awake()
    {
        if (rewardData == null)
            rewardData = Resources.Load<RewardBoxData>("Data/RewardBoxData");
    }

    private void OnEnable()
    {
        //init
        foreach (UI_ItemSlot slot in itemSlotList)
        {
            // Slots spawned for the previous opening are destroyed, so reusing the popup never
            // stacks old rewards.
            Destroy(slot.gameObject);
        }

        itemSlotList.Clear();
        itemListValueList.Clear();

        foreach (CanvasGroup canvas in gridSlots)
        {
            canvas.gameObject.SetActive(false);
        }

        buttonCanvas.gameObject.SetActive(false);

        getButton.enabled = true;
        getButtonCanvas.alpha = 1;
        // Pausing gameplay here depends on OnDisable to set the time scale back to 1.
        Time.timeScale = 0;
    }

    private void OnDisable()
    {
        Time.timeScale = 1;
    }

    public void SetIsFreeBox(bool isFreeBox)
    {
        isFree = isFreeBox;
        freeItemBox.gameObject.SetActive(false);
        itemBox.gameObject.SetActive(false);

        // The free box view puts the grid at the origin. The paid view shifts it down 278 units.
        if (isFree)
        {
            nowItemBox = freeItemBox;
            gridRectTransform.anchoredPosition = new Vector3(0, 0, 0);
        }
        else
        {
            nowItemBox = itemBox;
            gridRectTransform.anchoredPosition = new Vector3(0, -278, 0);
        }

        nowItemBox.gameObject.SetActive(true);
    }

    public void AddItemList(ItemSlotValue value)
    {
        itemListValueList.Add(value);
    }

    public void Open(ERewardBox boxType)
    {
        skipBtn.enabled = true;
        skipBtn.gameObject.SetActive(true);
        nowItemBox.SetBox(boxType);
        nowItemBox.SetItemList(itemListValueList, ItemOpen);

        // Up to four rewards are arranged by the layout group. For five to seven, the layout group
        // is turned off and the slots are placed by hand in two rows, 274 units apart.
        if (itemListValueList.Count <= 4)
        {
            gridLayout.enabled = true;
            gridRecttransform.anchoredPosition = new Vector2(0, -88);
            btnRecttransform.anchoredPosition = new Vector2(0, -539);
        }
        else
        {
            gridLayout.enabled = false;
            gridRecttransform.anchoredPosition = new Vector2(0, 58);
            btnRecttransform.anchoredPosition = new Vector2(0, -633);

            switch (itemListValueList.Count)
            {
                // With five rewards, the top row sits at x = -224, 50 and 324, and the bottom row
                // at x = -87 and 187, centred under the gaps.
                case 5:
                    for (var i = 0; i < 3; i++)
                    {
                        (gridSlots[i].transform as RectTransform).anchoredPosition = new Vector3(-224 + i * 274, -50, 0);
                    }
                    for (var i = 3; i < 5; i++)
                    {
                        (gridSlots[i].transform as RectTransform).anchoredPosition = new Vector3(-87 + (i - 3) * 274, -390, 0);
                    }
                    break;
                case 6:
                    for (var i = 0; i < 3; i++)
                    {
                        (gridSlots[i].transform as RectTransform).anchoredPosition = new Vector3(-224 + i * 274, -50, 0);
                    }

                    for (var i = 3; i < 6; i++)
                    {
                        (gridSlots[i].transform as RectTransform).anchoredPosition = new Vector3(-224 + (i - 3) * 274, -390, 0);
                    }

                    break;
                // With seven rewards, the bottom row starts at -361 and holds four slots: -361,
                // -87, 187 and 461.
                case 7:
                    for (var i = 0; i < 3; i++)
                    {
                        (gridSlots[i].transform as RectTransform).anchoredPosition = new Vector3(-224 + i * 274, -50, 0);
                    }

                    for (var i = 3; i < 7; i++)
                    {
                        (gridSlots[i].transform as RectTransform).anchoredPosition = new Vector3(-361 + (i - 3) * 274, -390, 0);
                    }
                    break;
            }
        }

        // Unused slots are hidden. Used slots start invisible until ItemOpen fades them in.
        for (int i = 0; i < gridSlots.Length; i++)
        {
            if (i >= itemListValueList.Count)
            {
                gridSlots[i].gameObject.SetActive(false);
            }
            else
            {
                gridSlots[i].alpha = 0;
                gridSlots[i].gameObject.SetActive(true);
                Transform slotTransform = gridSlots[i].transform;
                // A slot instance is created only for the Money and Crew types.
                switch (itemListValueList[i].itemType)
                {
                    case EItemBoxSlotType.Money:
                        {
                            UI_ItemSlot slot = Instantiate(moneySrc, slotTransform).GetComponent<UI_ItemSlot>();
                            slot.SetData(itemListValueList[i].moneyType, itemListValueList[i].moneyAmount);
                            itemSlotList.Add(slot);
                        }
                        break;
                    case EItemBoxSlotType.Crew:
                        {
                            UI_ItemSlot slot = Instantiate(crewSrc, slotTransform).GetComponent<UI_ItemSlot>();
                            slot.SetData(itemListValueList[i].sailorData, itemListValueList[i].sailorGetCount);
                            itemSlotList.Add(slot);
                        }
                        break;
                }
            }
        }
    }

    public void SetItem(RewardBoxStatus data)
    {
        ItemSlotValue itemData;
        int sailorAmount = 0;
        float moneyMultiplyValue = 1;
        int diaAmount = 0;
        // The integer Random.Range excludes its upper bound. For example, GOLD gives 3 to 6
        // diamonds and BLACK gives 5 to 10.
        switch (data.boxType)
        {
            case ERewardBox.NONE:
                sailorAmount = 1;
                moneyMultiplyValue = 1;
                diaAmount = Random.Range(1, 3);
                break;
            case ERewardBox.BRONZE:
                sailorAmount = 2;
                moneyMultiplyValue = 2;
                diaAmount = Random.Range(1, 3);
                break;
            case ERewardBox.SILVER:
                sailorAmount = 2;
                moneyMultiplyValue = 4;
                diaAmount = Random.Range(2, 4);
                break;
            case ERewardBox.GOLD:
                sailorAmount = 4;
                moneyMultiplyValue = 8;
                diaAmount = Random.Range(3, 7);
                break;
            case ERewardBox.BLACK:
                sailorAmount = 4;
                moneyMultiplyValue = 12;
                diaAmount = Random.Range(5, 11);
                break;
        }

        // Gold
        itemData = new ItemSlotValue();
        itemData.itemType = EItemBoxSlotType.Money;
        itemData.moneyType = EMonenyType.gold;

        // The free box takes gold from the row for the main ship level, with no multiplier, and
        // clears the watched-ads flag.
        if(isFree)
        {
            itemData.moneyAmount = rewardData.dataArray[(int)PlayerInfo.Instance.myData.mainShipLevel - 1].Gold;

            PlayerInfo.Instance.myData.isWatchedFreeBoxAds = false;
        }
        else
        {
            // For example, a SILVER box at level 3 whose row gives 100 Gold yields (int)(100 × 4)
            // = 400.
            itemData.moneyAmount = (int)(rewardData.dataArray[data.level - 1].Gold * moneyMultiplyValue);
        }


        // The currency is added at once. The wait flags set here are cleared only in Get, when a
        // coin reaches its icon.
        AddItemList(itemData);
        PlayerInfo.Instance.waitActionGold = true;
        PlayerInfo.Instance.AddMoney(itemData.moneyType, itemData.moneyAmount, true);
        // Dia
        itemData = new ItemSlotValue();
        itemData.itemType = EItemBoxSlotType.Money;
        itemData.moneyType = EMonenyType.diamond;
        itemData.moneyAmount = diaAmount;
        AddItemList(itemData);
        PlayerInfo.Instance.waitActionDiamond = true;
        PlayerInfo.Instance.AddMoney(itemData.moneyType, itemData.moneyAmount, true);

        // Sailor
        List<ESailor> sailorList = SailorDataManager.Instance.GetRewardSailorList(data.boxType);

        foreach (var sailor in sailorList)
        {
            MySailorInventory info = MyInventoryDataManager.Instance.GetMySailorData(sailor);
            itemData = new ItemSlotValue();

            // An END entry becomes diamonds equal to sailorAmount and is shown as a money slot.
            if(sailor != ESailor.END)
            {
                itemData.itemType = EItemBoxSlotType.Crew;
                itemData.sailorData = info;
                itemData.sailorGetCount = sailorAmount;
                MyInventoryDataManager.Instance.AddSailor(sailor, sailorAmount);
            }
            else
            {
                itemData.itemType = EItemBoxSlotType.Money;
                itemData.moneyType = EMonenyType.diamond;
                itemData.moneyAmount = sailorAmount;
                PlayerInfo.Instance.AddMoney(itemData.moneyType, itemData.moneyAmount, true);
            }

            AddItemList(itemData);
        }
    }

    /// <summary>
    /// Each grid slot fades in over 0.4 seconds, and the coroutine waits the same 0.4 seconds
    /// before it starts revealing.
    /// </summary>
    private void ItemOpen()
    {
        for (int i = 0; i < itemSlotList.Count; i++)
        {
            gridSlots[i].DOFade(1, 0.4f).SetUpdate(true);
        }
        // The coroutine is started by name so that StopCoroutine with the same string in Skip can
        // stop it.
        StartCoroutine("ItemOpenCoroutine");
    }

    public void Get()
    {
        // The button is disabled first, so a second tap cannot start the animations twice.
        getButton.enabled = false;
        getButtonCanvas.DOFade(0, 0.3f).SetUpdate(true);

        for (int i = 0; i < itemSlotList.Count; i++)
        {
            // money 연출
            if (itemSlotList[i].crewData == null)
            {
                itemSlotList[i].canvas.DOFade(0, 0.2f).SetUpdate(true);
                CanvasGroup slotCanvasGroup = gridSlots[i];
                // SetItem adds gold first, so slot 0 flies to the gold icon. Every other money
                // slot flies to the diamond icon.
                Transform targetTrans = i == 0 ? goldIconTrans : diaIconTrans;
                // The flying coin is a new object created at the slot position. It is parented to
                // the popup and destroyed when it arrives.
                GameObject obj = Instantiate(i == 0 ? goldSrc : diaSrc, itemSlotList[i].transform.position, Quaternion.identity, transform);

                slotCanvasGroup.DOFade(0, 0.3f).SetUpdate(true).OnComplete(() => {
                    slotCanvasGroup.gameObject.SetActive(false);
                });
                RectTransform rect = obj.GetComponent<RectTransform>();
                rect.anchoredPosition3D += new Vector3(0, 36, 0);

                // The sequence is: swell to 1.1, then after 0.15 seconds shrink to 0.58 while
                // moving to the icon, then pulse the icon and flash the money texts gold and back
                // to white.
                rect.DOScale(1.1f, 0.3f).SetUpdate(true).OnComplete(() => {
                    rect.DOScale(0.58f, 0.7f).SetUpdate(true).SetDelay(0.15f);
                    rect.DOMove(targetTrans.position, 0.7f).SetUpdate(true).SetDelay(0.15f)
                    .OnComplete(() => {
                        Destroy(rect.gameObject);
                        targetTrans.DOScale(1.2f, 0.1f).SetUpdate(true).OnComplete(() => {
                            targetTrans.DOScale(1, 0.1f).SetUpdate(true);
                            PlayerInfo.Instance.waitActionDiamond = false;
                            PlayerInfo.Instance.waitActionGold = false;
                            foreach (var text in moneyTexts)
                            {
                                text.transform.DOScale(1.5f, 0.2f).SetUpdate(true).OnComplete(() => {
                                    text.transform.DOScale(1, 0.2f).SetUpdate(true).SetDelay(0.8f);
                                });
                                text.DOColor(myColor.GetColor(255,197,0), 0.2f).SetUpdate(true).OnComplete(() => {
                                    text.DOColor(Color.white, 0.2f).SetUpdate(true).SetDelay(0.8f);
                                });
                            }
                        });
                    });
                });
            }
            else // 선원 카드면
            {
                // Crew cards fly themselves instead of a copy. They are first scaled to 1.1, then
                // reparented to the popup with centred anchors.
                UI_ItemSlot slot = itemSlotList[i];
                CanvasGroup slotCanvasGroup = gridSlots[i];
                slot.transform.DOScale(1.1f, 0.3f).SetUpdate(true).OnComplete(() => {
                    slot.transform.SetParent(transform);
                    RectTransform rect = slot.transform as RectTransform;
                    rect.anchorMin = Vector2.one * 0.5f;
                    rect.anchorMax = Vector2.one * 0.5f;
                    slotCanvasGroup.DOFade(0, 0.3f).SetUpdate(true).OnComplete(() => {
                        slotCanvasGroup.gameObject.SetActive(false);
                    });
                    // Moving and shrinking to 0.2 both take 0.7 seconds after a 0.2-second delay.
                    // The card's own fade then starts at 0.7 seconds.
                    slot.transform.DOMove(crewIconTrans.position, 0.7f).SetUpdate(true).SetDelay(0.2f);
                    slot.transform.DOScale(0.2f, 0.7f).SetUpdate(true).SetDelay(0.2f);
                    slot.canvas.DOFade(0, 0.2f).SetUpdate(true).SetDelay(0.7f).OnComplete(() => {
                        // DOKill stops the pulse from an earlier card, so several cards landing
                        // close together restart the pulse cleanly.
                        crewIconTrans.DOKill();
                        crewIconTrans.DOScale(1.2f, 0.1f).SetUpdate(true).OnComplete(() => {
                            crewIconTrans.DOScale(1, 0.1f).SetUpdate(true).OnComplete(() => {});
                        });
                    });
                });
            }
        }
        // The close delay grows with the number of slots so the fly-out animations can finish.
        StartCoroutine(GetClose());
        AudioManager.Instance.PlaySFX("ui_get_rewardbox");
    }

    IEnumerator GetClose()
    {
        // For example, four slots wait 4 × 0.2 + 1.1 = 1.9 seconds of real time.
        yield return new WaitForSecondsRealtime(itemSlotList.Count * 0.2f + 1.1f);
        GetComponent<PopupAction>().Close();
    }

    IEnumerator ItemOpenCoroutine()
    {
        yield return new WaitForSecondsRealtime(0.4f);
        // The paid-box reveal is spread over about one second. With four slots, each slot waits
        // 0.25 seconds before it opens.
        float time = 1.0f / itemSlotList.Count;
        for (int i = 0; i < itemSlotList.Count; i++)
        {
            if (!isFree)
            {
                yield return new WaitForSecondsRealtime(time);
                itemSlotList[i].Open();
            }
            else
            {
                // The free box opens every slot immediately, with no wait between them.
                itemSlotList[i].FreeBoxOpen();
            }
        }

        // After the last reveal, the skip button is replaced by the fading-in button canvas.
        yield return new WaitForSecondsRealtime(0.4f);
        skipBtn.enabled = false;
        skipBtn.gameObject.SetActive(false);
        buttonCanvas.gameObject.SetActive(true);
        buttonCanvas.alpha = 0;
        buttonCanvas.DOFade(1, 0.2f).SetUpdate(true);
    }

    public void Skip()
    {
        // Skip puts the popup directly into the same end state that the coroutine reaches.
        StopCoroutine("ItemOpenCoroutine");
        skipBtn.enabled = false;
        skipBtn.gameObject.SetActive(false);
        nowItemBox.Skip();

        for (int i = 0; i < itemSlotList.Count; i++)
        {
            CanvasGroup canvas = gridSlots[i];
            // Stopping the fade-in tweens before forcing alpha to 1 stops them from overwriting it
            // afterwards.
            canvas.DOKill();
            canvas.alpha = 1;
        }

        for (int i = 0; i < itemSlotList.Count; i++)
        {
            itemSlotList[i].Skip();
        }

        buttonCanvas.gameObject.SetActive(true);
        buttonCanvas.DOKill();
        buttonCanvas.alpha = 1;
    }
}
