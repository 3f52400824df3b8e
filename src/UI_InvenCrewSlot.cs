/*
 * Shows one crew member in the inventory and handles sell-mode checking. SetSellMode shows or
 * hides the checkbox, and Check asks the main crew popup to add this crew to the sell list or
 * remove it. The check mark and isSellListChecked change only when the popup accepts that request,
 * keeping the slot in step with the popup's list.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UI_InvenCrewSlot : MonoBehaviour
{
    [Header("status")]
    [SerializeField] private Image crewBGImage;
    [SerializeField] private Image crewImage;
    [SerializeField] private Text crewGradeText;
    [SerializeField] private Text crewNameText;
    [SerializeField] private Text crewStatusText;

    [Header("skill")]
    [SerializeField] private Transform skillGridTrans;
    [SerializeField] private GameObject skillSrc;

    [Header("SellMode")]
    [SerializeField] private CanvasGroup checkBoxCanvas;
    [SerializeField] private CanvasGroup checkCanvas;
    [SerializeField] private Button sellButton;
    /// <summary>
    /// True while this crew is in the crew popup's sell list.
    /// </summary>
    [HideInInspector] public bool isSellListChecked = false;

    public MySailorInventory myData;

    public void SetData(MySailorInventory data)
    {
        myData = data;
        Refresh();
    }

    private void Awake()
    {
        // Sell mode starts off: checkbox hidden, button disabled.
        if (checkBoxCanvas)
            checkBoxCanvas.gameObject.SetActive(false);
        if (sellButton)
            sellButton.enabled = false;
    }

    public void Refresh()
    {
        if (myData == null)
            return;
    }

    public void SetSellMode(bool active)
    {
        if (active)
        {
            sellButton.enabled = true;
            checkBoxCanvas.gameObject.SetActive(true);
            // The checkbox fades from transparent to opaque over 0.2 seconds.
            checkBoxCanvas.alpha = 0;
            checkBoxCanvas.DOFade(1f, 0.2f);
            
            // Every slot starts sell mode unchecked.
            checkCanvas.gameObject.SetActive(false);
        }
        else
        {
            sellButton.enabled = false;
            checkBoxCanvas.gameObject.SetActive(false);
            // Leaving sell mode clears the checked flag, so the next Check tries to add this crew
            // again.
            isSellListChecked = false;
        }
    }
    public void Check()
    {
        if (isSellListChecked == false)
        {
            // The mark turns on only when the popup accepts the add.
            if (UI_Manager.Instance.ui_mainGame.ui_crewPopup.AddSellList(myData))
            {
                CheckOn();
            }
        }
        else
        {
            if (UI_Manager.Instance.ui_mainGame.ui_crewPopup.RemoveSellList(myData))
            {
                CheckOff();
            }
        }
    }

    void CheckOn()
    {
        checkCanvas.gameObject.SetActive(true);
        checkCanvas.alpha = 0;
        checkCanvas.DOFade(1f, 0.2f);
        isSellListChecked = true;
    }

    void CheckOff()
    {
        checkCanvas.gameObject.SetActive(false);
        isSellListChecked = false;
    }

    public void CrewInfoPopup()
    {
        // The popup is activated before SetData, so any OnEnable on it runs first.
        UI_Manager.Instance.ui_mainGame.ui_crewInfoPopup.gameObject.SetActive(true);
        UI_Manager.Instance.ui_mainGame.ui_crewInfoPopup.SetData(myData);
    }
}
