/*
 * Owns the ship rows of the formation inventory. It builds one row per ship when enabled, stacks
 * the rows top to bottom by their own heights, and forwards mode and selection changes to every
 * row. Rows call back into it through the formation UI to scroll, deselect and switch modes.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class UI_InvenShipSlotManager : MonoBehaviour {
    [HideInInspector]
    public RectTransform rectTransform;

    [SerializeField]
    private RectTransform contentTrans;

    [SerializeField]
    private GameObject slotSrc;

    List<UI_InvenShipSlot> invenShipSlotList = new List<UI_InvenShipSlot>();

    private void Awake() {
        rectTransform = transform as RectTransform;
    }

    void OnEnable() {
        ReGenerate();
    }

    /// <summary>
    /// Every row is rebuilt from myShipDataDic, so calling this after a ship is added or removed
    /// shows the current inventory. Backgrounds alternate: hidden on even rows and shown on odd
    /// rows.
    /// </summary>
    public void ReGenerate() {
        foreach(var slot in invenShipSlotList) {
            Destroy(slot.gameObject);
        }
        invenShipSlotList.Clear();

        int row = 0;
        foreach(var ship in MyInventoryDataManager.Instance.myShipDataDic) {
            UI_InvenShipSlot invenSlot = Instantiate(slotSrc, contentTrans).GetComponent<UI_InvenShipSlot>();
            if(row % 2 == 0) {
                invenSlot.bgObj.SetActive(false);
            } else {
                invenSlot.bgObj.SetActive(true);
            }
            invenSlot.SetData(ship.Value);
            invenShipSlotList.Add(invenSlot);
            row++;
        }
        RefreshHeight();
    }

    public void Refresh() {
        foreach(var slot in invenShipSlotList) {
            slot.Refresh();
        }
    }

    public void MoveContent(UI_InvenShipSlot targetSlot) {
        // Rows sit at negative y going down, so -y is a row's distance from the top. Subtracting
        // 150 leaves that row 150 units below the top edge, clamped at 0. Example: a row at y -600
        // scrolls the content to 450 over 0.3 seconds.
        float targetY = Mathf.Max(0f, -targetSlot.rectTransform.anchoredPosition.y - 150f);

        contentTrans.DOAnchorPosY(targetY, 0.3f);
    }

    public void RefreshHeight() {
        // Each row is placed at the running total of the heights above it, and the content height
        // is that total plus 200. Example: three rows 100 high sit at 0, -100 and -200, and the
        // content is 500 high.
        float posY = 0;
        for(int i = 0; i < invenShipSlotList.Count; i++) {
            invenShipSlotList[i].rectTransform.anchoredPosition = new Vector2(0,-posY);
            posY += invenShipSlotList[i].rectTransform.sizeDelta.y;
        }
        Vector2 contentSize = contentTrans.sizeDelta;
        contentSize.y = posY + 200f;
        contentTrans.sizeDelta = contentSize;
    }

    public void AllUnSelect() {
        foreach(var invenSlot in invenShipSlotList) {
            if(invenSlot.isSelected) {
                invenSlot.Select(false);
            }
        }
    }

    public void AllUnJustSelect() {
        foreach(var invenSlot in invenShipSlotList) {
            invenSlot.UnJustSelect();
        }
    }

    public void SetFormationMode(int selectedFormationShipId) {
        foreach(var invenSlot in invenShipSlotList) {
            invenSlot.SetFormationMode(selectedFormationShipId);
        }
    }

    public void SetStatusMode() {
        foreach(var invenSlot in invenShipSlotList) {
            invenSlot.isSelected = false;
            invenSlot.SetStatusMode();
        }
    }
}
