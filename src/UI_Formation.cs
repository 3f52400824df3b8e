/*
 * Edits fleet formations in a 3D scene. Update passes left-button releases to TouchEnd, which
 * raycasts against the FormationBack and Formation layers to select a slot, move a placed ship to
 * another slot, or place an inventory ship. Stat points live in 3 × 3 arrays indexed by formation
 * and stat (0 attack, 1 health, 2 speed), with a budget of 30 per formation. The bottom panel
 * switches between landscape and portrait layouts through OrientationCheck events, and the player
 * ship controller cached on enable supplies the slots and sub ships that the other methods work
 * on.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Math = System.Math;
using Object = UnityEngine.Object;

/// <summary>
/// Formation editor. Ship positions are edited in lineIndex by the slot and list handlers, with
/// lineTempIndex as the copy each formation shows, and stat points in tempPoint. Save commits both,
/// while Clean and Cancel restore the saved points.
/// </summary>
public class UI_Formation : MonoBehaviour
{
    [SerializeField] private FormationHelper helper;
    [SerializeField] private CanvasGroup[] formationCanvasGroups;
    /// <summary>
    /// Slot chosen by the last touch or by Select. When it holds a ship, touching a selectable slot
    /// moves that ship there.
    /// </summary>
    public FormationPos selectedFormation;

    /// <summary>
    /// -1 means no inventory ship is picked; any other id makes the next slot touch place that
    /// ship.
    /// </summary>
    public int selectedShipId = -1;
    private Vector3 clickPos = Vector3.zero;
    
    private Vector3 offset;
    
    /// <summary>
    /// Formation being viewed. It is reloaded from the player's saved choice on each enable and
    /// picks the tempPoint row and the lineTempIndex element used for display.
    /// </summary>
    private int nowSelectedFormationNum;

    [SerializeField] private RectTransform titleRectTransform;

    [SerializeField] private RectTransform bottomRectTransform;
    [SerializeField] private RectTransform cancelRectTransform;
    [SerializeField] private RectTransform saveRectTransform;
    
    [SerializeField] private RectTransform[] abilityTransform;
    [SerializeField] private RectTransform[] abilityGridTransform;
    [SerializeField] private RectTransform[] abilityPointTransform;

    [SerializeField] private Text attackText;
    [SerializeField] private Text healthText;
    [SerializeField] private Text speedText;
    [SerializeField] private Text leftAbilityPointText;

    /// <summary>
    /// Points as last loaded or saved, kept so Cancel can restore them, while tempPoint holds the
    /// edits. Clean is the only method here that fills both arrays from the stored list, so until
    /// it runs they start at zero.
    /// </summary>
    private int[,] originalPoint;
    private int[,] tempPoint;

    [Header("새로운 슬롯")]
    public UI_InvenShipSlotManager invenShipSlotManager;

    [SerializeField]
    private UI_InvenShipSlotOutline invenOutline;
    [SerializeField]
    private Button backBtn;

    /// <summary>
    /// Cached on every enable. The edit methods below read slots and sub ships through it.
    /// </summary>
    private ShipController playerShipController;

    private void Awake()
    {
        if (helper)
        {
            helper.uiFormation = this;
        }

        originalPoint = new int[3,3];
        tempPoint = new int[3,3];
    }

    private void OnEnable()
    {
        selectedShipId = -1;
        // Starts the view on the player's saved formation, then applies the layout for the current
        // orientation directly instead of waiting for an orientation event.
        nowSelectedFormationNum = (int)PlayerInfo.Instance.myData.selectedFormationNum;
        ButtonCheck();
        PointRefresh();
        if (OrientationCheck.Instance.IsPortrait)
        {
            SetPortrait();
        }
        else
        {
            SetLandscape();
        }

        playerShipController = GameManager.Instance.playerShipController;
    }

    private void Start()
    {
        OrientationCheck.Instance.AddLandscapeEvent(SetLandscape);
        OrientationCheck.Instance.AddPortraitEvent(SetPortrait);
    }

    private void SetLandscape()
    {

        // Docks the panel to the middle of the right edge. Ability rows step 235 down from y 790,
        // giving 790, 555 and 320.
        bottomRectTransform.pivot = new Vector2(1, 0.5f);
        bottomRectTransform.sizeDelta = new Vector2(920, 1242);
        bottomRectTransform.anchorMin = new Vector2(1, 0.5f);
        bottomRectTransform.anchorMax = new Vector2(1, 0.5f);

        cancelRectTransform.anchoredPosition = new Vector2(-1333, 192);
        saveRectTransform.anchoredPosition = new Vector2(-1103, 192);

        bottomRectTransform.anchoredPosition = Vector3.zero;
        titleRectTransform.anchoredPosition = new Vector2(-449, -80);

        int count = 0;
        foreach (RectTransform item in abilityTransform)
        {
            item.anchoredPosition = new Vector2(215, 790 - 235 * count++);
        }

        foreach (RectTransform item in abilityGridTransform)
        {
            item.anchoredPosition = new Vector2(-115, -115);
        }

        foreach (RectTransform item in abilityPointTransform)
        {
            item.anchoredPosition = new Vector2(562f, -115);
        }
    }

    private void SetPortrait()
    {
        // Docks the panel to the bottom centre. Rows step 123 down from 412, giving 412, 289 and
        // 166.
        bottomRectTransform.pivot = new Vector2(0.5f, 0.0f);
        bottomRectTransform.sizeDelta = new Vector2(1250, 900);
        bottomRectTransform.anchorMin = new Vector2(0.5f, 0f);
        bottomRectTransform.anchorMax = new Vector2(0.5f, 0f);

        bottomRectTransform.anchoredPosition = Vector3.zero;

        cancelRectTransform.anchoredPosition = new Vector2(-636, 994);
        saveRectTransform.anchoredPosition = new Vector2(-218, 994);

        titleRectTransform.anchoredPosition = new Vector2(0, -115);

        int count = 0;
        foreach (RectTransform item in abilityTransform)
        {
            item.anchoredPosition = new Vector2(142, 412 - 123 * count++);
        }

        foreach (RectTransform item in abilityGridTransform)
        {
            item.anchoredPosition = new Vector2(105.7f, 0);
        }

        foreach (RectTransform item in abilityPointTransform)
        {
            item.anchoredPosition = new Vector2(889f, 0);
        }

    }

    public void Clean()
    {
        List<FormationPos> formationList;

        ShipController playerShipController = null;
        if (GameManager.Instance != null)
        {
            playerShipController = GameManager.Instance.playerShipController;
        }
        formationList = playerShipController.formationList;

        // Rolls edited slots back to the committed ones. A ship with lineIndex {2, 4, 0} and
        // edited lineTempIndex {5, 4, 0} ends the loop with lineTempIndex {2, 4, 0}.
        foreach (ShipSubController item in playerShipController.subShipList)
        {
            for (int i = 0; i < item.myShip.InvenShipData.lineIndex.Length; i++)
            {
                
                item.transform.position = formationList[item.myShip.InvenShipData.lineTempIndex[nowSelectedFormationNum]].transform.position;
                item.myShip.InvenShipData.lineTempIndex[i] = item.myShip.InvenShipData.lineIndex[i];
            }

            // Steering targets the committed slot of the player's saved formation, not of the
            // formation being viewed.
            item.SetTarget(item.targetTrans, playerShipController.formationList[item.myShip.InvenShipData.lineIndex[(int)PlayerInfo.Instance.myData.selectedFormationNum]].transform.localPosition);
        }

        for (int i = 0; i < 3; i++)
        {
            // Both arrays take the stored values, so afterwards tempPoint and originalPoint agree
            // for all three formations.
            originalPoint[i, 0] = tempPoint[i, 0] = MyInventoryDataManager.Instance.myData.myFormationList[i].attackPoint;
            originalPoint[i, 1] = tempPoint[i, 1] = MyInventoryDataManager.Instance.myData.myFormationList[i].healthPoint;
            originalPoint[i, 2] = tempPoint[i, 2] = MyInventoryDataManager.Instance.myData.myFormationList[i].speedPoint;
        }
        
        PointRefresh();
    }

    public void ChangeFormationNum(int num)
    {
        // Clamps to 0..3 and returns early when that formation is already viewed, so repeated
        // clicks do nothing.
        num = Mathf.Clamp(num, 0, 3);
        if (num == nowSelectedFormationNum)
        {
            return;
        }
        
        nowSelectedFormationNum = num;
        
        List<FormationPos> formationList = playerShipController.formationList;

        foreach (ShipSubController item in playerShipController.subShipList)
        {
            // Ships jump straight to their edited slot in the new formation and steer toward it.
            // Slot statuses are then rebuilt from the same lineTempIndex values.
            item.transform.position = formationList[item.myShip.InvenShipData.lineTempIndex[nowSelectedFormationNum]].transform.position;
            item.SetTarget(item.targetTrans, playerShipController.formationList[item.myShip.InvenShipData.lineTempIndex[nowSelectedFormationNum]].transform.localPosition);
        }
        
        ResetFormationStatus(true);

        ButtonCheck();
        PointRefresh();
    }

    /// <summary>
    /// Commits the edited slots (into lineTempIndex) and the temporary points, persists them, and
    /// leaves formation mode. Ships target the saved selected formation, not the one being viewed.
    /// </summary>
    public void Save()
    {
        foreach (ShipSubController item in playerShipController.subShipList)
        {
            for (int i = 0; i < item.myShip.InvenShipData.lineIndex.Length; i++)
            {
                item.myShip.InvenShipData.lineTempIndex[i] = item.myShip.InvenShipData.lineIndex[i];
            }

            item.SetTarget(item.targetTrans, playerShipController.formationList[item.myShip.InvenShipData.lineIndex[(int)PlayerInfo.Instance.myData.selectedFormationNum]].transform.localPosition);
        }

        // originalPoint is updated together with the stored list, so a later Cancel reverts to
        // these values.
        for (int i = 0; i < 3; i++)
        {
            MyInventoryDataManager.Instance.myData.myFormationList[i].attackPoint = originalPoint[i, 0] = tempPoint[i, 0];
            MyInventoryDataManager.Instance.myData.myFormationList[i].healthPoint = originalPoint[i, 1] = tempPoint[i, 1];
            MyInventoryDataManager.Instance.myData.myFormationList[i].speedPoint = originalPoint[i, 2] = tempPoint[i, 2];
        }

        MyInventoryDataManager.Instance.SaveData();
        UI_Manager.Instance.FormationMode(false);
    }

    public void Cancel()
    {
        // Clean restores the slots and loads the stored points into both arrays before the slots
        // are marked again from lineIndex of the saved formation.
        Clean();
        
        ResetFormationStatus(false);
        UI_Manager.Instance.FormationMode(false);

        // After Clean both arrays already equal the stored values, so this loop writes those same
        // values back.
        for (int i = 0; i < 3; i++)
        {
            MyInventoryDataManager.Instance.myData.myFormationList[i].attackPoint = tempPoint[i, 0] = originalPoint[i, 0];
            MyInventoryDataManager.Instance.myData.myFormationList[i].healthPoint = tempPoint[i, 1] = originalPoint[i, 1];
            MyInventoryDataManager.Instance.myData.myFormationList[i].speedPoint = tempPoint[i, 2] = originalPoint[i, 2];
        }
    }

    /// <summary>
    /// Clears every slot's status, then marks the slot each sub ship occupies. isTemp uses the
    /// viewed formation and lineTempIndex, otherwise the saved formation and lineIndex; viewing
    /// formation 1 with lineTempIndex {3, 5, 0} marks slot 5.
    /// </summary>
    private void ResetFormationStatus(bool isTemp = false)
    {
        int formationNum;
        if (isTemp)
        {
            formationNum = nowSelectedFormationNum;
        }
        else
        {
            formationNum = (int)PlayerInfo.Instance.myData.selectedFormationNum;
        }
        List<FormationPos> formationList = playerShipController.formationList;
        foreach (FormationPos item in formationList)
        {
            item.SetStatus(null);
        }

        foreach (ShipSubController item in playerShipController.subShipList)
        {
            if (isTemp)
            {
                formationList[item.myShip.InvenShipData.lineTempIndex[formationNum]].SetStatus(item);
            }
            else
            {
                formationList[item.myShip.InvenShipData.lineIndex[formationNum]].SetStatus(item);
            }
        }
    }
    
    public void PointRefresh()
    {
        _ = MyInventoryDataManager.Instance.myData.myFormationList[nowSelectedFormationNum];
        // Left points are the 30-point budget minus the three stats, so 10, 8 and 5 leave 7.
        int nowPoint = tempPoint[nowSelectedFormationNum, 0] + tempPoint[nowSelectedFormationNum, 1] + tempPoint[nowSelectedFormationNum, 2];

        attackText.text = tempPoint[nowSelectedFormationNum, 0].ToString();
        healthText.text = tempPoint[nowSelectedFormationNum, 1].ToString();
        speedText.text = tempPoint[nowSelectedFormationNum, 2].ToString();
        leftAbilityPointText.text = (30 - nowPoint).ToString();
    }

    /// <summary>
    /// num is the stat column (0 attack, 1 health, 2 speed); a stat never drops below zero.
    /// </summary>
    public void Minus(int num)
    {
        if (tempPoint[nowSelectedFormationNum, num] <= 0)
        {
            return;
        }

        --tempPoint[nowSelectedFormationNum, num];
        
        PointRefresh();
    }

    public void Plus(int num)
    {
        // Refuses any increase once the formation's total reaches 30, so with 12 + 10 + 8 further
        // Plus calls do nothing.
        if (tempPoint[nowSelectedFormationNum,0] + tempPoint[nowSelectedFormationNum,1] + tempPoint[nowSelectedFormationNum,2] >= 30)
        {
            return;
        }
        
        ++tempPoint[nowSelectedFormationNum, num];

        PointRefresh();
    }

    private void ButtonCheck()
    {
        // The viewed formation's button is shown at full opacity and the rest at half.
        for (int i = 0; i < formationCanvasGroups.Length; i++)
        {
            if (i == nowSelectedFormationNum)
            {
                formationCanvasGroups[i].alpha = 1.0f;
            }
            else
            {
                formationCanvasGroups[i].alpha = 0.5f;
            }
        }
    }

    /// <summary>
    /// Outlines the inventory entry. If the ship is placed (lineIndex[0] not -1), its slot is
    /// highlighted and kept as selectedFormation so the next slot touch can move it.
    /// </summary>
    public void Select(MyShipInventory shipData , Transform trans)
    {
        invenOutline.gameObject.SetActive(true);
        invenOutline.SetColor(myColor.GetColor(0,188,64,255));
        invenOutline.SetTarget(trans);
        if (shipData.lineIndex[0] != -1)
        {
            FormationPos selectedPos = playerShipController.formationList[shipData.lineIndex[0]];
            selectedFormation = selectedPos;
            selectedPos.SetSelect(true);
        }
    }

    /// <summary>
    /// Uses the same outline as Select in another colour, but only highlights the slot and leaves
    /// selectedFormation unchanged.
    /// </summary>
    public void JustSelect(MyShipInventory shipData, Transform trans)
    {
        invenOutline.gameObject.SetActive(true);
        invenOutline.SetColor(myColor.GetColor(255,197,0,255));
        invenOutline.SetTarget(trans);
        if (shipData.lineIndex[0] != -1)
        {
            playerShipController.formationList[shipData.lineIndex[0]].SetJustSelect(true);
        }
    }


    /// <summary>
    /// Hides the outline and clears the highlight set by JustSelect.
    /// </summary>
    public void UnJustSelect(MyShipInventory shipData)
    {
        invenOutline.gameObject.SetActive(false);
        invenOutline.SetTarget(null);
        if (shipData.lineIndex[0] != -1)
        {
            playerShipController.formationList[shipData.lineIndex[0]].SetJustSelect(false);
        }
    }
    /// <summary>
    /// Counterpart of Select; selectedFormation itself is cleared only by Reset.
    /// </summary>
    public void UnSelect(MyShipInventory shipData)
    {
        invenOutline.gameObject.SetActive(false);
        invenOutline.SetTarget(null);
        if (shipData.lineIndex[0] != -1)
        {
            playerShipController.formationList[shipData.lineIndex[0]].SetSelect(false);
        }
    }

    private void Update()
    {
        // Selection happens when the left mouse button is released, through TouchEnd.
        if (Input.GetMouseButtonDown(0))
        {
            TouchBegan(Input.mousePosition);
        }
        else if (Input.GetMouseButton(0))
        {
            TouchDrag(Input.mousePosition);
        }
        else if (Input.GetMouseButtonUp(0))
        {
            TouchEnd(Input.mousePosition);
        }
    }

    private void TouchBegan(Vector2 screenPos)
    {
    }

    /// <summary>
    /// Returns the editor to idle: no slot or inventory ship selected, the list back in status
    /// mode, the outline hidden, all slot highlights and move modes off, and the back button
    /// disabled.
    /// </summary>
    public void Reset()
    {
        selectedFormation = null;
        selectedShipId = -1;
        invenShipSlotManager.SetStatusMode();
        invenShipSlotManager.Refresh();
        
        invenOutline.gameObject.SetActive(false);
        

        invenShipSlotManager.AllUnJustSelect();
        foreach (FormationPos item in playerShipController.formationList)
        {
            item.SetJustSelect(false);
            item.SetSelect(false);
            item.MoveMode(false);
        }
        
        BackBtnCantPressMode();
    }


    private void TouchDrag(Vector2 screenPos)
    {   
    }

    public void BackBtnCanPressMode()
    {
        // Enables the button and restores full opacity; BackBtnCantPressMode disables it and dims
        // it to 30% alpha.
        backBtn.targetGraphic.color = Color.white;
        backBtn.enabled = true;
    }
    
    public void BackBtnCantPressMode()
    {
        backBtn.enabled = false;
        backBtn.targetGraphic.color = new Color(1.0f, 1.0f, 1.0f, 0.3f);
    }

    private void TouchEnd(Vector2 screenPos)
    {
        Ray ray = Camera.main.ScreenPointToRay(screenPos);


        // FormationBack is tested first, so a ray that would hit both a background and a slot
        // within 300 units resets instead of selecting.
        if (Physics.Raycast(ray, out RaycastHit info, 300, LayerMask.GetMask("FormationBack")))
        {
            Reset();
            return;
        }
        else if (Physics.Raycast(ray, out info, 300, LayerMask.GetMask("Formation")))
        {

            FormationPos targetFormationPos = info.collider.GetComponent<FormationPos>();
            
            if (targetFormationPos != null)
            {
                // With a ship already selected, touching a slot that is not selectable starts a
                // new selection, and touching a selectable slot moves the ship there.
                if (selectedFormation != null && selectedFormation.shipController)
                {
                    if (targetFormationPos.isCanSelect == false)
                    {
                        // Reset clears selectedFormation, so the new slot must be assigned after
                        // it.
                        Reset();
                        selectedFormation = targetFormationPos;
                        
                        if (targetFormationPos.shipController != null)
                        {
                            // An occupied slot puts the inventory list into formation mode for its
                            // ship and every slot into move mode. An empty slot uses -1 and
                            // highlights only itself.
                            invenShipSlotManager.SetFormationMode(targetFormationPos.shipController.myShip.InvenShipData.id);
                            foreach (FormationPos item in playerShipController.formationList)
                            {
                                item.MoveMode(true);
                            }
                            BackBtnCanPressMode();
                        }
                        else
                        {
                            invenShipSlotManager.SetFormationMode(-1);
                            
                            foreach (FormationPos item in playerShipController.formationList)
                            {
                                item.SetSelect(false);
                            }
                            targetFormationPos.SetSelect(true);
                            BackBtnCanPressMode();
                        }
                    
                    }
                    else
                    {
                        // The ship is taken out of subShipList and its old slot cleared before the
                        // object is destroyed. Destroy takes effect at the end of the frame, so
                        // removing it from the list keeps this class's loops away from it until
                        // then. AddSubShip then gets the data with the target slot in
                        // lineIndex[0].
                        ShipSubController movedShip = selectedFormation.shipController;
                        GameObject movedShipObj = movedShip.gameObject;
                        MyShipInventory shipData = selectedFormation.shipController.myShip.InvenShipData;
                        if (playerShipController.subShipList.Contains(movedShip))
                        {
                            playerShipController.subShipList.Remove(movedShip);
                        }
                        selectedFormation.SetStatus(null);
                        Destroy(movedShipObj);

                        shipData.lineIndex[0] = targetFormationPos.index;
                        playerShipController.AddSubShip(shipData);
                        Reset();
                    }
                }
                else if(selectedShipId != -1)
                {

                    // Places the inventory ship picked earlier on the touched slot by writing the
                    // slot into lineIndex[0] before calling AddSubShip.
                    MyShipInventory shipData = MyInventoryDataManager.Instance.GetMyShipData(selectedShipId);
                    shipData.lineIndex[0] = targetFormationPos.index;
                    playerShipController.AddSubShip(shipData);
                    Reset();
                }
                else
                {
                    
                    // Nothing is selected yet, so the same selection steps as the non-selectable
                    // case above apply.
                    Reset();
                    selectedFormation = targetFormationPos;

                    if (targetFormationPos.shipController != null)
                    {
                        invenShipSlotManager.SetFormationMode(targetFormationPos.shipController.myShip.InvenShipData.id);
                        foreach (FormationPos item in playerShipController.formationList)
                        {
                            item.MoveMode(true);
                        }
                        BackBtnCanPressMode();
                    }
                    else
                    {
                        invenShipSlotManager.SetFormationMode(-1);
                        
                        foreach (FormationPos item in playerShipController.formationList)
                        {
                            item.SetSelect(false);
                        }
                        targetFormationPos.SetSelect(true);
                        BackBtnCanPressMode();
                    }
                }
                
            }
        }
    }
}
