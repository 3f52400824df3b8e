using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes one crew slot for each sailor whose status is OnCall every time it is enabled, and
/// destroys them all when disabled.
/// </summary>
public class UI_CrewSelectSlotManager : MonoBehaviour {

	[SerializeField]
	private GameObject slotSrc;
	[SerializeField]
	private GameObject equippedSlot;

	private List<UI_CrewSlot> crewSlotList = new List<UI_CrewSlot>();

	private void Awake()
	{
	}

	private void OnDisable()
	{
		for(int i = 0; i < crewSlotList.Count; i++)
		{
			Destroy(crewSlotList[i].gameObject);
		}
		crewSlotList.Clear();
	}

	private void OnEnable() {
        var sailors = MyInventoryDataManager.Instance.myData.mySailorDataList;
		for (int i = 0; i < sailors.Count ; ++i)
		{
        	if(sailors[i].status != ESailorStatus.OnCall)continue;

			UI_CrewSlot crew = Instantiate(slotSrc, transform).GetComponent<UI_CrewSlot>();
			
			crewSlotList.Add(crew);
		}
	}

	public void MakeEquippedSlot(MyShipInventory ship)
	{
	}

    public void Refresh()
    {
    }
}
