/*
 * Crew card in the ship info popup's order view, showing one sailor with a check box. Taps go to
 * Check, which either opens the confirmation popup or removes the sailor from the selection. The
 * confirmation popup marks the card through CheckOn, and isSellListChecked mirrors whether the
 * card is currently picked.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UI_ShipSelectCrewSlot : MonoBehaviour {
    public bool IsEquipped {
        get {
            return true;
        }
    }

    public MySailorInventory myData;

    [HideInInspector]
    public bool isSellListChecked;

    public CanvasGroup canvasGroup;

    [Header("status")]
    [SerializeField]
    private Image crewBGImage;
    [SerializeField]
    private Image crewImage;
    [SerializeField]
    private Text crewGradeText;
    [SerializeField]
    private Text crewNameText;
    [SerializeField]
    private Text crewStatusText;

    [Header("skill")]
    [SerializeField]
    private Transform skillGridTrans;
    [SerializeField]
    private GameObject skillSrc;

    [Header("select")]
    [SerializeField]
    private CanvasGroup checkBoxCanvas;
    [SerializeField]
    private CanvasGroup checkCanvas;
    [SerializeField]
    private Button sellButton;

    public void SetData(MySailorInventory data) {
        myData = data;
        Refresh();
    }
    private void Awake() {
        // The check box starts hidden, and the button, if assigned, starts disabled until check
        // box mode turns it on.
        checkBoxCanvas.gameObject.SetActive(false);
        if(sellButton) sellButton.enabled = false;
    }
    public void Refresh() {
    }

    public void SetCheckBoxMode(bool active) {
        if(active) {
            sellButton.enabled = true;
            checkBoxCanvas.gameObject.SetActive(true);
            // The box fades in from zero over 0.2 seconds, and the check mark inside it starts
            // hidden.
            checkBoxCanvas.alpha = 0;
            checkBoxCanvas.DOFade(1f, 0.2f);

            checkCanvas.gameObject.SetActive(false);
        } else {
            sellButton.enabled = false;
            checkBoxCanvas.gameObject.SetActive(false);
            isSellListChecked = false;
        }
    }

    public void Check() {
        // An unchecked card asks before joining the selection; a checked one leaves it.
        if(isSellListChecked == false) {
            UI_Manager.Instance.ui_mainGame.ui_shipInfoPopup.AskChangePopup(this);
        } else if(UI_Manager.Instance.ui_mainGame.ui_shipInfoPopup.RemoveSelectList(myData)) {
            CheckOff();
        }
    }

    /// <summary>
    /// Called by name through SendMessage from the confirmation popup after a successful add. It
    /// also brings the whole card to full alpha.
    /// </summary>
    void CheckOn() {
        checkCanvas.gameObject.SetActive(true);
        checkCanvas.alpha = 0;
        checkCanvas.DOFade(1f, 0.2f);
        isSellListChecked = true;
        canvasGroup.alpha = 1f;
    }

    void CheckOff() {
        checkCanvas.gameObject.SetActive(false);
        isSellListChecked = false;
    }
}
