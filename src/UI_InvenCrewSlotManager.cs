/*
 * Rebuilds a list of owned crew cards each time it is enabled, destroying the old cards before
 * spawning one per owned sailor. The kept list lets sell mode and visibility be applied to every
 * card.
 */
using System.Collections.Generic;
using UnityEngine;

public class UI_InvenCrewSlotManager : MonoBehaviour {
    [SerializeField]
    private Transform contentTrans;
    [SerializeField]
    private GameObject crewSlotSrc;

    List<UI_InvenCrewSlot> crewSlotList = new List<UI_InvenCrewSlot>();

    void OnEnable() {
        Refresh();
    }

    public void SellMode(bool active) {
        foreach(var slot in crewSlotList) {
            slot.SetSellMode(active);
        }
    }

    /// <summary>
    /// Old cards are destroyed and the list is cleared first, so repeated calls never stack
    /// duplicate cards.
    /// </summary>
    public void Refresh() {
        foreach(var slot in crewSlotList) {
            Destroy(slot.gameObject);
        }
        crewSlotList.Clear();

        foreach(var inven in MyInventoryDataManager.Instance.mySailorDataDic) {
            // Entries with isHave false are skipped, so only owned crew get a card.
            if(!inven.Value.isHave) continue;
            UI_InvenCrewSlot invenSlot = Instantiate(crewSlotSrc, contentTrans).GetComponent<UI_InvenCrewSlot>();
            invenSlot.SetData(inven.Value);
            crewSlotList.Add(invenSlot);
        }
    }

    public void OrderAll() {
        foreach(var slot in crewSlotList) {
            if(slot.gameObject.activeSelf == false) {
                slot.gameObject.SetActive(true);
            }
        }
    }
    public void OrderEquipped() {

    }
    public void OrderUnequipped() {

    }
}
