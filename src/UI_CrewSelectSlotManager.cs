/*
 * Lists crew cards for the ship's sailor-selection popup. OnEnable spawns a card for each sailor
 * with OnCall status, MakeEquippedSlot spawns cards for the sailors seated on a given ship, and
 * Select routes a tap to UI_ShipSelectSailorPopup. Both card lists are destroyed on disable, and
 * Refresh rebuilds them all against the popup's selectedShip.
 */
using System.Collections.Generic;
using UnityEngine;

public class UI_CrewSelectSlotManager : MonoBehaviour {

	[SerializeField]
	private GameObject slotSrc;
	[SerializeField]
	private GameObject equippedSlot;

	private List<UI_CrewSlot> crewSlotList = new List<UI_CrewSlot>();
	private List<UI_CrewSlot> equippedSlotList = new List<UI_CrewSlot>();

	private void Awake()
	{
	}

	private void OnDisable()
	{
		DestroySlots(crewSlotList);
		DestroySlots(equippedSlotList);
	}

	private void DestroySlots(List<UI_CrewSlot> slots)
	{
		for(int i = 0; i < slots.Count; i++)
		{
			Destroy(slots[i].gameObject);
		}
		// Clearing the list after destroying its objects stops a later call from destroying the
		// same cards again.
		slots.Clear();
	}

	private void OnEnable() {
        var sailors = MyInventoryDataManager.Instance.myData.mySailorDataList;
		for (int i = 0; i < sailors.Count ; ++i)
		{
        	if(sailors[i].status != ESailorStatus.OnCall)continue;

			UI_CrewSlot crew = Instantiate(slotSrc, transform).GetComponent<UI_CrewSlot>();
			crew.SetData(sailors[i], null);
			crewSlotList.Add(crew);
		}
	}

	/// <summary>
	/// One card for each sailor seated on the ship; tapping one unseats it.
	/// </summary>
	public void MakeEquippedSlot(MyShipInventory ship)
	{
		// Removes the previous ship's cards first, because this method is called again for each
		// ship.
		DestroySlots(equippedSlotList);
		foreach (int sailorId in ship.equipSailerId)
		{
			// A value of -1 marks an empty seat.
			if (sailorId == -1) continue;
			UI_CrewSlot crew = Instantiate(equippedSlot, transform).GetComponent<UI_CrewSlot>();
			crew.SetData(MyInventoryDataManager.Instance.GetMySailorData((ESailor)sailorId), null);
			equippedSlotList.Add(crew);
		}
	}

	/// <summary>
	/// A tapped card: a seated sailor leaves its seat, any other takes one.
	/// </summary>
	public void Select(UI_CrewSlot slot)
	{
		UI_ShipSelectSailorPopup popup = UI_Manager.Instance.ui_mainGame.ui_shipSelectSailorPopup;
		// Membership in equippedSlotList decides the action, so any card not built by
		// MakeEquippedSlot counts as unseated.
		if (equippedSlotList.Contains(slot))
			popup.UnEquipped(slot.myData);
		else
			popup.SelectSailor(slot.myData);
	}

    public void Refresh()
    {
        // Calls the lifecycle methods directly to rebuild the lists without toggling the object.
        OnDisable();
        OnEnable();
        MakeEquippedSlot(UI_Manager.Instance.ui_mainGame.ui_shipSelectSailorPopup.selectedShip);
    }
}
