/*
 * Ship detail popup with two views: a status view of the ship's three crew seats and a crew order
 * view where up to three crew are picked. Seat contents come from equipSailerId, where -1 marks an
 * empty seat. Crew cards and the confirmation popup feed picks back through AddSelectList and
 * RemoveSelectList. Commit writes the picks into the seats, saves and returns to the status view.
 * Spawned objects are recorded so that ObjectsClear can remove them on each mode change and on
 * disable.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_ShipInfoPopup : MonoBehaviour {
    public MyShipInventory selectedShipInvenData { get; private set; }

    [Header("ship info")]
    [SerializeField]
    private Text shipNameText;
    [SerializeField]
    private Text shipTypeText;
    [SerializeField]
    private Text shipLevelText;
    [SerializeField]
    private Image shipImage;
    [SerializeField]
    private Transform statusGridTrans;
    [SerializeField]
    private GameObject statusObjSrc;

    [Header("equipped crew list")]
    [SerializeField]
    private Transform equippedCrewGridTrans;
    [SerializeField]
    private GameObject equippedCrewObjSrc;
    [SerializeField]
    private GameObject blankCrewSlotObjSrc;
    /// <summary>
    /// Holds every object spawned in either view, including the crew cards that are also kept in
    /// crewSlotList.
    /// </summary>
    private List<GameObject> reserveResetObjList = new List<GameObject>();
    [SerializeField]
    private Text crewSlotCountText;
    [SerializeField]
    private Text crewSlotCountBtnText;
    [SerializeField]
    private Text crewListCountText;

    [Header("content objs")]
    [SerializeField]
    private GameObject contentStatus;
    [SerializeField]
    private GameObject contentOrder;

    [Header("crews list")]
    [SerializeField]
    private Transform crewSlotGridTrans;
    [SerializeField]
    private GameObject crewSlotSrc;
    [SerializeField]
    private Toggle availableToggle;
    List<UI_ShipSelectCrewSlot> crewSlotList = new List<UI_ShipSelectCrewSlot>();
    [SerializeField]
    List<MySailorInventory> selectCrewList = new List<MySailorInventory>();


    [Header("askPopup")]
    [SerializeField]
    private UI_DYWTCPopup ui_dywtcPopup;
    [SerializeField]
    private UI_ShipSellAskPopup ui_shipSellAskPopup;

    [Header("etc")]
    [SerializeField]
    private GameObject btnDelectObj;
    [SerializeField]
    private GameObject btnBackObj;

    [SerializeField]
    private Button commitBtn;
    [SerializeField]
    private Image commitBtnImage;
    /// <summary>
    /// False until the first add or remove after the crew list is built. The commit button stays
    /// grey and disabled until then.
    /// </summary>
    private bool wasAnyAction = false;

    private void OnEnable() {
        // Opening the popup shows the first ship of the saved list in the status view. SetData
        // switches to another ship.
        MyShipInventory shipData = MyInventoryDataManager.Instance.myData.myShipDataList[0];
        SetData(shipData);

        SetCrewSelectMode(false);
    }
    private void OnDisable() {
        // Spawned objects and picks are dropped when the popup closes, so a reopened popup starts
        // with an empty selection.
        ObjectsClear();
    }

    void ObjectsClear() {
        foreach(var slot in crewSlotList) {
            Destroy(slot.gameObject);
        }
        foreach(var gameObj in reserveResetObjList) {
            Destroy(gameObj);
        }
        reserveResetObjList.Clear();
        crewSlotList.Clear();
        selectCrewList.Clear();
    }

    public void SetData(MyShipInventory shipData) {
        selectedShipInvenData = shipData;
        TextRefresh();
        DataRefresh();
    }

    private void DataRefresh() {
        ObjectsClear();
        // One entry per seat: a seat with a sailor id gets a card for that sailor, and a -1 seat
        // gets a blank. Example: {4, -1, -1} gives one card and two blanks.
        for(int i = 0; i < 3; i++) {
            if(selectedShipInvenData.equipSailerId[i] != -1) {
                GameObject equippedCrewObj = Instantiate(equippedCrewObjSrc, equippedCrewGridTrans);
                UI_InvenCrewSlot ui_invenCrewSlot = equippedCrewObj.GetComponent<UI_InvenCrewSlot>();
                ui_invenCrewSlot.SetData(MyInventoryDataManager.Instance.GetMySailorData((ESailor)selectedShipInvenData.equipSailerId[i]));
                reserveResetObjList.Add(equippedCrewObj);
            } else {
                GameObject blankCrewSlotObj = Instantiate(blankCrewSlotObjSrc, equippedCrewGridTrans);
                reserveResetObjList.Add(blankCrewSlotObj);
            }
        }
        btnBackObj.SetActive(false);
        commitBtn.gameObject.SetActive(false);
    }

    public void SetCrewSelectMode(bool active) {
        if(active) {
            contentStatus.SetActive(false);
            contentOrder.SetActive(true);

            btnBackObj.SetActive(true);
            commitBtn.gameObject.SetActive(true);
            // The commit button appears but stays disabled and grey until a pick is added or
            // removed.
            commitBtn.enabled = false;
            commitBtnImage.color = new Color(0.3f, 0.3f, 0.3f);
            availableToggle.isOn = true;

            // Seat objects from the status view are cleared before crew cards are spawned into the
            // order view.
            ObjectsClear();
            GenerateCrewList();
        } else {
            btnBackObj.SetActive(false);
            commitBtn.gameObject.SetActive(false);

            contentStatus.SetActive(true);
            contentOrder.SetActive(false);

            // Leaving the order view rebuilds the seats. This also clears the crew cards and any
            // picks that were not committed.
            DataRefresh();
        }
    }

    void GenerateCrewList() {
        // One card per entry of mySailorDataDic, each shown with its check box.
        foreach(var crewData in MyInventoryDataManager.Instance.mySailorDataDic) {
            GameObject crewSlotObj = Instantiate(crewSlotSrc, crewSlotGridTrans);
            UI_ShipSelectCrewSlot crewSlot = crewSlotObj.GetComponent<UI_ShipSelectCrewSlot>();
            crewSlot.SetData(crewData.Value);
            crewSlot.SetCheckBoxMode(true);
            crewSlotList.Add(crewSlot);
            reserveResetObjList.Add(crewSlotObj);
        }
        commitBtn.enabled = false;
        commitBtnImage.color = new Color(0.3f, 0.3f, 0.3f);
        wasAnyAction = false;
        TextRefresh();
    }

    public void AvailableToggle(bool isActive) {
    }

    public void Commit() {
        // The picks fill the seats in order and the seats left over are emptied (-1).
        for(int i = 0; i < 3; i++) {
            selectedShipInvenData.equipSailerId[i] = i < selectCrewList.Count ? (int)selectCrewList[i].sailorType : -1;
        }
        MyInventoryDataManager.Instance.SaveData();
        SetCrewSelectMode(false);
    }

    public bool AddSelectList(MySailorInventory crewData) {
        // Returns false when three crew are already picked or this crew is already in the list.
        // The confirmation popup marks the card only on true.
        if(selectCrewList.Count >= 3) return false;

        if(!selectCrewList.Contains(crewData)) {
            selectCrewList.Add(crewData);
            TextRefresh();
            AnyAction();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns true only when the crew was in the list, and the card clears its check mark only
    /// then.
    /// </summary>
    public bool RemoveSelectList(MySailorInventory crewData) {
        if(selectCrewList.Contains(crewData)) {
            selectCrewList.Remove(crewData);
            TextRefresh();
            AnyAction();
            return true;
        }
        return false;
    }

    private void TextRefresh() {
        // Both counters show picks out of three, for example "2/3".
        crewListCountText.text = string.Format("{0}/3", selectCrewList.Count);
        crewSlotCountBtnText.text = string.Format("{0}/3", selectCrewList.Count);
    }

    private void AnyAction() {
        // Acts once per crew list: the first change lights the commit button, and later changes do
        // nothing here.
        if(wasAnyAction == false) {
            commitBtn.enabled = true;
            commitBtnImage.color = Color.white;
            wasAnyAction = true;
        }
    }

    /// <summary>
    /// The popup is shown and then handed the tapped card. Its Change adds the card's crew if
    /// confirmed.
    /// </summary>
    public void AskChangePopup(UI_ShipSelectCrewSlot data) {
        ui_dywtcPopup.gameObject.SetActive(true);
        ui_dywtcPopup.SetCrewData(data);
    }

    public void AskSell() {
        ui_shipSellAskPopup.gameObject.SetActive(true);
        ui_shipSellAskPopup.SetData(selectedShipInvenData);
    }
}
