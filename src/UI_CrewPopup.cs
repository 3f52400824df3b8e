/*
 * Switches the crew inventory between browsing and selling and carries out a sale. The sell
 * button's single listener is swapped: outside sell mode it enters sell mode, and inside it opens
 * the confirmation popup. A back button slides and fades in for as long as sell mode lasts. Slots
 * add and remove entries through AddSellList and RemoveSellList, and each change recomputes the
 * total. Sell pays gold, resets the sold entries, saves, and leaves sell mode. OnEnable returns
 * the layout to browse mode each time the popup is shown.
 */
using System.Collections.Generic;
using UnityEngine;

using DG.Tweening;
using UnityEngine.UI;

public class UI_CrewPopup : MonoBehaviour
{

    [SerializeField] private UI_InvenCrewSlotManager crewSlotManager;

    [SerializeField] private RectTransform sellBtnTrans; //판매, 장착
    [SerializeField] private Button sellBtn;

    [SerializeField] private RectTransform backBtnTrans; //되돌아가기
    [SerializeField] private CanvasGroup backBtnCanvas;
    [SerializeField] private Button backBtn;

    [SerializeField] private Text totalSellPriceText;

    [SerializeField] private UI_CrewSellAskPopup ui_crewSellAskPopup;




    /// <summary>
    /// Puts the buttons back in the browse layout and zeroes the total each time the popup is
    /// enabled.
    /// </summary>
    void OnEnable()
    {
        //기본 UI
        isSellMode = false;
        backBtnCanvas.gameObject.SetActive(false);
        backBtn.enabled = false;

        sellBtnTrans.anchoredPosition = new Vector2(0, 148.7f);
        // Clearing before adding keeps exactly one click handler. Otherwise each enable would
        // stack another SellMode call.
        sellBtn.onClick.RemoveAllListeners();
        sellBtn.onClick.AddListener(SellMode);
        totalSellPriceText.gameObject.SetActive(false);

        price = 0;
    }

    public void SellMode()
    {
        if (!isSellMode)
        {
            // The back button is snapped to the sell button's resting height before it slides to
            // x=-405. Its alpha is set to 0 before the fade, so it appears from under the sell
            // button.
            sellBtnTrans.DOAnchorPosX(463, 0.28f);

            //되돌아가기도 보정
            backBtnTrans.anchoredPosition = new Vector2(0, 148.7f);

            backBtnTrans.DOAnchorPosX(-405f, 0.28f);
            backBtn.enabled = true;
            backBtnCanvas.gameObject.SetActive(true);
            backBtnCanvas.alpha = 0;
            backBtnCanvas.DOFade(1, 0.2f);

            //판매모드일떈 되돌아가기, 판매 버튼 다른기능
            sellBtn.onClick.RemoveAllListeners();
            sellBtn.onClick.AddListener(OpenSellAsk);

            isSellMode = true;

            totalSellPriceText.gameObject.SetActive(true);

            crewSlotManager.SellMode(true);

            // Clearing and then refreshing sets the label to zero crews and price to 0 as sell
            // mode starts.
            sellSailorList.Clear();

            Refresh();
        }
        else
        {
            sellSailorList.Clear();
            //판매모드일떄
            sellBtn.onClick.RemoveAllListeners();
            sellBtn.onClick.AddListener(SellMode);


            sellBtnTrans.DOAnchorPosX(0, 0.28f);
            // The back button is deactivated only after its fade completes, so the fade-out stays
            // visible.
            backBtnCanvas.DOFade(0, 0.2f).OnComplete(
                () =>
                {
                    backBtnCanvas.gameObject.SetActive(false);
                }
            );

            backBtnTrans.DOAnchorPosX(0f, 0.28f);
            backBtn.enabled = false;


            isSellMode = false;

            totalSellPriceText.gameObject.SetActive(false);

            crewSlotManager.SellMode(false);
        }
    }

    public void OpenSellAsk()
    {
        ui_crewSellAskPopup.gameObject.SetActive(true);

        ui_crewSellAskPopup.SetList(sellSailorList, price);
    }

    public void Sell()
    {
        // Gold is added using the price computed by the last Refresh. After the entries are reset
        // and saved, SellMode() takes its exit branch because isSellMode is still true, and that
        // branch clears sellSailorList.
        PlayerInfo.Instance.AddMoney(EMonenyType.gold, price);
        // A sold crew goes back to the unowned entry the inventory keeps for every sailor.
        foreach (MySailorInventory ins in sellSailorList)
        {
            ins.isHave = false;
            ins.haveCount = 0;
            ins.level = 0;
        }
        MyInventoryDataManager.Instance.AbilityRefresh();
        MyInventoryDataManager.Instance.SaveData();
        SellMode();
        crewSlotManager.Refresh();
    }


    private List<MySailorInventory> sellSailorList = new List<MySailorInventory>();

    private bool isSellMode;


    /// <summary>
    /// Returns true only when the entry was newly added. A duplicate returns false and leaves the
    /// list and total unchanged.
    /// </summary>
    public bool AddSellList(MySailorInventory data)
    {
        if (!sellSailorList.Contains(data))
        {
            sellSailorList.Add(data);

            Refresh();

            return true;
        }

        return false;
    }
    /// <summary>
    /// Returns true only when the entry was in the list. A missing entry returns false with nothing
    /// recomputed.
    /// </summary>
    public bool RemoveSellList(MySailorInventory data)
    {

        if (sellSailorList.Contains(data))
        {
            sellSailorList.Remove(data);

            Refresh();

            return true;
        }

        return false;
    }

    long price = 0;
    void Refresh()
    {
        // The label shows the crew count. The total is a flat 3546 per selected crew whatever its
        // grade or level, so 3 crews come to 10638.
        totalSellPriceText.text = sellSailorList.Count + "명의 가격";

        price = 0;
        foreach(MySailorInventory ins in sellSailorList)
        {
            price += 3546;
        }
    }
}
