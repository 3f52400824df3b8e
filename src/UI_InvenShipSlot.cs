/*
 * One row in the formation ship inventory, showing a ship's name and stats along with buttons to
 * place, remove or swap it in a formation slot. Placement is read from lineIndex[0]: -1 means not
 * placed, and any other value is an index into the player ship's formationList. Taps go to
 * Select(), which either starts placement for an unplaced ship or toggles selection through
 * Select(bool). Equip, UnEquip and Change edit lineIndex, the player's subShipList and the spawned
 * sub ship objects, and each ends with the formation UI's Reset. The manager drives
 * SetFormationMode and SetStatusMode across all rows at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_InvenShipSlot : MonoBehaviour {
    /// <summary>
    /// Set only by SetData and read by every other method, so SetData must run before Refresh or
    /// any button handler.
    /// </summary>
    public MyShipInventory myData { get; private set; }
    [HideInInspector]
    public RectTransform rectTransform;
    [SerializeField]
    private Image iconImage;

    public GameObject bgObj;

    [SerializeField]
    private Text nameText;

    //격자형_정보 타입
    [SerializeField]
    private Text shipTypeText;
    [SerializeField]
    private Text hpText;
    [SerializeField]
    private Text attackText;
    [SerializeField]
    private Text speedText;

    //배치모드
    [SerializeField]
    private GameObject formationModeObj;
    //상태모드
    [SerializeField]
    private GameObject statusModeObj;
    [SerializeField]
    private CanvasGroup statusModeCanvasGroup;

    //배치모드_배치해제등 선택시 나오는 버튼오브젝트들
    [SerializeField]
    private GameObject equipBtnObj;
    [SerializeField]
    private GameObject unEquipBtnObj;
    [SerializeField]
    private GameObject moveBtnObj;

    [SerializeField]
    private GameObject stateEquippedBtnObj;
    [SerializeField]
    private GameObject stateUnequippedBtnObj;

    //선택이후 추가 선택하는 액션에서 나오는 버튼 오브젝트들
    [SerializeField]
    private GameObject[] selectActionObj;

    /// <summary>
    /// Fetched from GameManager in OnEnable, so it is only available after the row has been
    /// enabled.
    /// </summary>
    ShipController playerShipController;
    Button myButton;
    [HideInInspector]
    public bool isSelected;

    /// <summary>
    /// Tracks the lighter just-select mark used when the selected formation slot is empty. It is
    /// flipped in Select() and cleared by UnJustSelect and Select(false).
    /// </summary>
    private bool isJustSelect;

    private void Awake() {
        rectTransform = transform as RectTransform;
        myButton = GetComponent<Button>();
    }

    private void OnEnable() {
        playerShipController = GameManager.Instance.playerShipController;
    }

    public void SetData(MyShipInventory data) {
        this.myData = data;
        Refresh();
    }

    public void OpenShipInfomationPopup() {
        UI_Manager.Instance.ui_mainGame.OpenShipInfomationPopup(myData);
    }

    public void Refresh() {
        // Stats are read from the ship sheet at the player's current level for this ship type, so
        // the row shows levelled values.
        int shipLevel = PlayerInfo.Instance.GetShipLevel(myData.shipType);
        ShipBaseData shipBaseData = ShipDataManager.Instance.GetShipBaseData(myData.shipType);
        SheetData shipSheetData = ShipDataManager.Instance.GetShipSheetData(shipBaseData.id, shipLevel);

        nameText.text = shipBaseData.shipName;
        shipTypeText.text = shipBaseData.shipName;
        hpText.text = shipSheetData.health.ToString();
        attackText.text = shipSheetData.attack.ToString();

        // A placed ship shows the equipped state and the remove button. An unplaced ship shows the
        // unequipped state and the place button. The move button is hidden in both cases.
        if(myData.lineIndex[0] != -1) {
            stateEquippedBtnObj.SetActive(true);
            stateUnequippedBtnObj.SetActive(false);

            equipBtnObj.SetActive(false);
            unEquipBtnObj.SetActive(true);
            moveBtnObj.SetActive(false);
        } else {
            equipBtnObj.SetActive(true);
            moveBtnObj.SetActive(false);
            unEquipBtnObj.SetActive(false);

            stateEquippedBtnObj.SetActive(false);
            stateUnequippedBtnObj.SetActive(true);
        }
        // Clears any 0.3 dimming left by SetFormationMode.
        statusModeCanvasGroup.alpha = 1f;
    }

    /// <summary>
    /// With -1, no formation ship is chosen, and every row offers move or equip depending on
    /// whether it is placed. Otherwise the row with the matching id becomes the chosen one: it is
    /// scrolled into view and selected, while every other row switches to status mode at 0.3 alpha.
    /// Example: with id 5 chosen and ship 5 placed, ship 5 shows unequip, and ship 7 shows its
    /// equipped or unequipped state, faded.
    /// </summary>
    public void SetFormationMode(int selectedFormationShipId) {
        // All three action buttons are hidden first, so only the branch below decides which one
        // shows.
        equipBtnObj.SetActive(false);
        moveBtnObj.SetActive(false);
        unEquipBtnObj.SetActive(false);
        
        formationModeObj.SetActive(true);
        statusModeObj.SetActive(false);

        if(selectedFormationShipId == -1) {
            if(myData.lineIndex[0] != -1) {
                moveBtnObj.SetActive(true);
            } else {
                equipBtnObj.SetActive(true);
            }
        } else {
            if(selectedFormationShipId == myData.id) {
                if(myData.lineIndex[0] != -1) {
                    unEquipBtnObj.SetActive(true);
                } else {
                    formationModeObj.SetActive(false);
                    statusModeObj.SetActive(true);
                }
                UI_Manager.Instance.ui_formation.invenShipSlotManager.MoveContent(this);

                // Other rows are deselected before this row is selected in the formation UI.
                UI_Manager.Instance.ui_formation.invenShipSlotManager.AllUnSelect();
                UI_Manager.Instance.ui_formation.Select(myData, transform);
                foreach(var obj in selectActionObj) {
                    obj.SetActive(true);
                }
            } else {
                formationModeObj.SetActive(false);
                statusModeObj.SetActive(true);

                if(myData.lineIndex[0] != -1) {
                    stateUnequippedBtnObj.SetActive(false);
                    stateEquippedBtnObj.SetActive(true);
                } else {
                    stateEquippedBtnObj.SetActive(false);
                    stateUnequippedBtnObj.SetActive(true);
                }
                statusModeCanvasGroup.alpha = 0.3f;
            }
        }
    }

    public void SetStatusMode() {
        statusModeCanvasGroup.alpha = 1f;
        formationModeObj.SetActive(false);
        statusModeObj.SetActive(true);
    }

    //배치해제
    public void UnEquip() {
        // Acts on the formation slot currently selected in the formation UI, not on a lookup by
        // myData. Its sub ship leaves subShipList, the slot is cleared, the object is destroyed
        // and this ship's index returns to -1.
        FormationPos target = UI_Manager.Instance.ui_formation.selectedFormation;
        ShipSubController shipSubController = target.shipController;
        GameObject removedShipObj = shipSubController.gameObject;

        if(playerShipController.subShipList.Contains(shipSubController)) {
            playerShipController.subShipList.Remove(shipSubController);
        }

        target.SetStatus(null);
        Destroy(removedShipObj);
        myData.lineIndex[0] = -1;

        UI_Manager.Instance.ui_formation.Reset();
    }
    //배치
    public void Equip() {
        // The ship takes the selected slot's index, and then AddSubShip spawns it from myData.
        myData.lineIndex[0] = UI_Manager.Instance.ui_formation.selectedFormation.index;
        playerShipController.AddSubShip(myData);

        UI_Manager.Instance.ui_formation.Reset();
    }

    public void Change() {
        // Swaps this ship with the ship in the selected slot. Example: this ship is at slot 2 and
        // slot 4 holds another ship. Slot 2's object is removed, the other ship is respawned with
        // index 2, and this ship is spawned with index 4.
        int invenIndex = myData.lineIndex[0];
        if(invenIndex != -1) {
            //인덱스 비우기
            FormationPos invenShipPos = playerShipController.formationList[invenIndex];
            // The slot may hold no controller, and then nothing is removed from it.
            if(invenShipPos.shipController != null) {

                GameObject destroyObj = invenShipPos.shipController.gameObject;

                if(playerShipController.subShipList.Contains(invenShipPos.shipController)) {
                    playerShipController.subShipList.Remove(invenShipPos.shipController);
                }
                Destroy(destroyObj);

                // Unity's Destroy takes effect at the end of the frame, so the controller is still
                // readable here to clear its ship's index.
                invenShipPos.shipController.myShip.InvenShipData.lineIndex[0] = -1;
            }
        }

        ShipSubController target = UI_Manager.Instance.ui_formation.selectedFormation.shipController;
        if(target != null) {
            //target비우고,
            GameObject destroyTarget = target.gameObject;

            if(playerShipController.subShipList.Contains(target)) {
                playerShipController.subShipList.Remove(target);
            }
            Destroy(destroyTarget);

            // The displaced ship receives this ship's old index before it is respawned. If that
            // index is -1, it is respawned with -1.
            target.myShip.InvenShipData.lineIndex[0] = invenIndex;
            playerShipController.AddSubShip(target.myShip.InvenShipData);
        }

        myData.lineIndex[0] = UI_Manager.Instance.ui_formation.selectedFormation.index;
        playerShipController.AddSubShip(myData);

        UI_Manager.Instance.ui_formation.Reset();
    }

    public void Select(bool active) {
        // Ships that are not placed are ignored here, because their placement starts in Select().
        // Selecting puts every row in formation mode around this ship, marks it in the formation
        // UI, shows the follow-up buttons and puts every formation slot in move mode. Deselecting
        // removes the marks and buttons, resets the formation UI and disables the back button.
        if(myData.lineIndex[0] == -1) return;
        if(active) {
            if(myData.lineIndex[0] != -1) {
                UI_Manager.Instance.ui_formation.invenShipSlotManager.SetFormationMode(myData.id);
                UI_Manager.Instance.ui_formation.BackBtnCanPressMode();
            }
            UI_Manager.Instance.ui_formation.invenShipSlotManager.AllUnSelect();

            UI_Manager.Instance.ui_formation.Select(myData, transform);
            foreach(var obj in selectActionObj) {
                obj.SetActive(true);
            }

            foreach(var target in playerShipController.formationList) {
                target.MoveMode(true);
            }
        } else {
            UI_Manager.Instance.ui_formation.UnSelect(myData);

            UI_Manager.Instance.ui_formation.UnJustSelect(myData);

            foreach(var obj in selectActionObj) {
                obj.SetActive(false);
            }

            UI_Manager.Instance.ui_formation.Reset();

            isJustSelect = false;

            UI_Manager.Instance.ui_formation.BackBtnCantPressMode();
        }
        isSelected = active;
    }

    //내가 누르면 이게 실행된다.
    public void Select() {

        // An unplaced ship starts placement at once. The formation UI is reset, every row switches
        // to formation mode around this id, the id is stored as selectedShipId and every formation
        // slot enters move mode.
        if(myData.lineIndex[0] == -1) {
            UI_Manager.Instance.ui_formation.Reset();
            UI_Manager.Instance.ui_formation.invenShipSlotManager.AllUnSelect();
            UI_Manager.Instance.ui_formation.invenShipSlotManager.SetFormationMode(myData.id);
            UI_Manager.Instance.ui_formation.Select(myData, transform);
            UI_Manager.Instance.ui_formation.BackBtnCanPressMode();
            UI_Manager.Instance.ui_formation.selectedShipId = myData.id;
            foreach(var target in playerShipController.formationList) {
                target.MoveMode(true);
            }
            return;
        }

        isSelected = !isSelected;

        // If the selected slot holds this same ship, the tap deselects it. If the selected slot is
        // empty, the tap toggles the just-select mark, clearing it on every other row first. If no
        // slot is selected, the flipped isSelected is applied through Select(bool).
        if(UI_Manager.Instance.ui_formation.selectedFormation != null) {
            if(UI_Manager.Instance.ui_formation.selectedFormation.shipController != null) {
                if(UI_Manager.Instance.ui_formation.selectedFormation.shipController.myShip.InvenShipData == myData) {
                    Select(false);
                    return;
                }
            } else {
                if(isJustSelect == false) {
                    UI_Manager.Instance.ui_formation.invenShipSlotManager.AllUnJustSelect();
                    UI_Manager.Instance.ui_formation.JustSelect(myData, transform);
                } else {
                    UI_Manager.Instance.ui_formation.UnJustSelect(myData);
                }
                isJustSelect = !isJustSelect;
            }
        } else {
            Select(isSelected);
        }
    }

    /// <summary>
    /// Clears this row's just-select mark both in the formation UI and locally. AllUnJustSelect
    /// calls it on every row.
    /// </summary>
    public void UnJustSelect() {
        UI_Manager.Instance.ui_formation.UnJustSelect(myData);
        isJustSelect = false;
    }
}
