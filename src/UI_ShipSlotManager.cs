/*
 * Builds one ship slot under this object for each ship in the inventory list when enabled and
 * destroys them all when disabled, so slots match the list as of the last enable; Refresh only
 * redraws the slots that exist.
 */
using System.Collections.Generic;
using UnityEngine;

public class UI_ShipSlotManager : MonoBehaviour
{
    private List<UI_ShipSlot> shipSlotList = new List<UI_ShipSlot>();

    [SerializeField]
    private GameObject slotSrc;

    private void Awake()
    {
    }

    private void OnDisable()
    {
        //슬롯 삭제
        for(int i = 0; i < shipSlotList.Count; ++i)
        {
            Destroy(shipSlotList[i].gameObject);
        }

        // Emptying the list after destroying keeps the next OnEnable from adding to destroyed
        // entries.
        shipSlotList.Clear();
    }

    public void Refresh()
    {
        foreach(var slot in shipSlotList)
        {
            slot.Refresh();
        }        
    }

    private void OnEnable()
    {
        List<MyShipInventory> shipList = MyInventoryDataManager.Instance.myData.myShipDataList;
        
        for(int i = 0; i < shipList.Count; ++i)
        {
            UI_ShipSlot slot = Instantiate(slotSrc, transform).GetComponent<UI_ShipSlot>();
            slot.SetData(shipList[i]);
            shipSlotList.Add(slot);
        }
    }
}
