/*
 * Builds the reward row shown for an island. SetRewardData fills slots 0 and 1 from the island's
 * sheet row, and the AddItemSlot overloads then append one item each into the next free slot,
 * tracked by number. Every spawned object is recorded in objList and destroyed the next time the
 * component is enabled. SetRewardData grants the rewards to the player only when isAddRealData is
 * true, while AddItemSlot always grants. Because SetRewardData resets number to 2, it has to run
 * before any AddItemSlot call.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class IslandRewardGrid : MonoBehaviour {
	[SerializeField]
	private GameObject cardSrc;
	[SerializeField]
	private GameObject crewCardSrc;
	[SerializeField]
	private GameObject moneySrc;
	[SerializeField]
	private Transform[] slots;

	/// <summary>
	/// Loaded from Resources in Awake; its dataArray rows are indexed directly by island id.
	/// </summary>
	private IslandSheetData sheetData;
	[HideInInspector]
	public int number = 0;
	private List<GameObject> objList = new List<GameObject>();

	private void Awake()
	{
		sheetData = Resources.Load<IslandSheetData>("Data/IslandSheetData");
	}

	private void OnEnable()
	{
		// Clears the objects from the previous showing so that rewards do not pile up when the
		// grid is opened again.
		foreach(var obj in objList)
		{
			Destroy(obj);			
		}
		objList.Clear();		
	}

	public void SetRewardData( IslandStatus status, bool isAddRealData = false)
	{
		number = 2;
		// status.islandId is used directly as the row index, so it must fall within dataArray.
		IslandSheetDataData sd = sheetData.dataArray[ status.islandId ];
		
        GameObject go = Instantiate(moneySrc, slots[0]);
		UI_ItemSlot item = go.GetComponent<UI_ItemSlot>();
        if(isAddRealData){
            PlayerInfo.Instance.AddMoney(EMonenyType.gold, sd.Gold, true, 0f);
        }
        item.SetData(EMonenyType.gold, sd.Gold);
        item.FreeBoxOpen();
		objList.Add(go);

		// Slot 1 is chosen in this order: a nonzero Diamond value gives diamonds; otherwise a
		// nonzero Skillcrewid gives that crew card; otherwise a sailor is picked at random from
		// Crewgrade.
		if ( sd.Diamond == 0)
		{
			if ( sd.Skillcrewid != 0)
			{
                ESailor sailorType = (ESailor)sd.Skillcrewid;
                MySailorInventory data = MyInventoryDataManager.Instance.GetMySailorData(sailorType);
				// Once the sailor's level has reached baseData.maxCount, 5 diamonds are shown and
				// granted in place of the card.
				if(data.level >= data.baseData.maxCount)
                {
                    go = Instantiate(moneySrc, slots[1]);
                    objList.Add(go);

					UI_ItemSlot item2 = go.GetComponent<UI_ItemSlot>();
					item2.SetData(EMonenyType.diamond, 5);
					if(isAddRealData){
			            PlayerInfo.Instance.AddMoney(EMonenyType.diamond,  5,  true, 0f);
					}
                    item2.FreeBoxOpen();
                }
                else{
                    go = Instantiate(crewCardSrc, slots[1]);
                    var item2 = go.GetComponent<UI_ItemSlot>();
                    objList.Add(go);

                    if (isAddRealData)
                    {
                        MyInventoryDataManager.Instance.AddSailor(sailorType, 1);
                    }
                    item2.SetData(data, 1);
                    item2.FreeBoxOpen();
                }
            }
            else
            {
                EGrade grade = (EGrade)sd.Crewgrade;
				List<ESailor> sailorAbilityList;
				SailorDataManager.Instance.GetSailorAbility(out sailorAbilityList);
                ESailor sailorType;
                // When GetSailor returns false, slot 1 is left empty. A result of ESailor.END
                // means no sailor is available, and 5 diamonds are given instead.
                if (SailorDataManager.Instance.GetSailor(grade, sailorAbilityList, out sailorType))
                {
				if(sailorType != ESailor.END){
                    MySailorInventory data = MyInventoryDataManager.Instance.GetMySailorData(sailorType);

                    if (isAddRealData)
                    {
                        MyInventoryDataManager.Instance.AddSailor(sailorType, sd.Crewcount);
                    }

                    go = Instantiate(cardSrc, slots[1]);
                    var item2 = go.GetComponent<UI_ItemSlot>();
                    objList.Add(go);
                    item2.SetData(data, sd.Crewcount);
                    item2.FreeBoxOpen();		
				}
				else{
                    go = Instantiate(moneySrc, slots[1]);
                    objList.Add(go);

					UI_ItemSlot item2 = go.GetComponent<UI_ItemSlot>();
					item2.SetData(EMonenyType.diamond, 5);
					if(isAddRealData){
			            PlayerInfo.Instance.AddMoney(EMonenyType.diamond,  5,  true, 0f);
					}
                    item2.FreeBoxOpen();					
				}
                }
            }
		}
		else {
			go = Instantiate(moneySrc, slots[1]);
			objList.Add(go);

			UI_ItemSlot item2 = go.GetComponent<UI_ItemSlot>();
			item2.SetData(EMonenyType.diamond, sd.Diamond);

			if(isAddRealData){
			    PlayerInfo.Instance.AddMoney(EMonenyType.diamond,  sd.Diamond,  true, 0f);
			}
			item2.FreeBoxOpen();
		}

        // When there are more than two slots, slots 2 and 3 stay hidden until AddItemSlot reveals
        // them, so this path needs at least four slots.
        if(slots.Length > 2)
        {
            slots[2].gameObject.SetActive(false);
            slots[3].gameObject.SetActive(false);
        }
	}

	public void AddItemSlot(EMonenyType moneyType, int amount)
	{
		// Once number reaches slots.Length, further items are dropped without any message.
		if (number >= slots.Length)return;
		
		if ( !slots[number].gameObject.activeSelf)
			slots[number].gameObject.SetActive(true);

		GameObject go = Instantiate(moneySrc, slots[number]);
        objList.Add(go);

		UI_ItemSlot item = go.GetComponent<UI_ItemSlot>();
		PlayerInfo.Instance.waitActionDiamond = true;
		item.SetData(moneyType, amount);
		
		PlayerInfo.Instance.AddMoney(moneyType,  amount);
		item.FreeBoxOpen();
		number++;
		// Hides the slot after the one just filled, and the next add reactivates it. Example with
		// 4 slots: at number 2, slot 2 is filled, number becomes 3 and slot 3 is hidden; at number
		// 3, slot 3 is filled, number becomes 4 and nothing is hidden.
		if ( number <= slots.Length-1)
			slots[number].gameObject.SetActive(false);
	}

	public void AddItemSlot(ERewardBox boxType, int level, int amount)
	{
		if (number >= slots.Length)return;
		
		if ( !slots[number].gameObject.activeSelf)
			slots[number].gameObject.SetActive(true);

		GameObject go = Instantiate(moneySrc, slots[number]);
        objList.Add(go);

		UI_ItemSlot item = go.GetComponent<UI_ItemSlot>();
		item.SetData(boxType, amount, level);

        // One RewardBoxStatus is inserted per unit at the front of storeGetRewardBoxList, so the
        // newest boxes come first; SaveData below then persists the list.
        for (int i = 0; i < amount; i++)
        {
            RewardBoxStatus status = new RewardBoxStatus();
            status.boxType = boxType;
            status.level = level;
            PlayerInfo.Instance.myData.storeGetRewardBoxList.Insert(0, status); 
        }

		item.FreeBoxOpen();
		number++;
		if ( number <= slots.Length-1)
			slots[number].gameObject.SetActive(false);

        PlayerInfo.Instance.SaveData();
	}

	public void AddItemSlot(ESailor sailorType, int count)
	{
		if (number >= slots.Length)return;
		
		if ( !slots[number].gameObject.activeSelf)
			slots[number].gameObject.SetActive(true);

		
		var grade = SailorDataManager.Instance.GetSailorBaseData(sailorType).grade;
		// A sailor that IsCanGiveSailor rejects is turned into 10 diamonds instead of a card.
		if (SailorDataManager.Instance.IsCanGiveSailor(sailorType))
		{
			GameObject go = Instantiate(cardSrc, slots[number]);
			var item = go.GetComponent<UI_ItemSlot>();
			objList.Add(go);

            MyInventoryDataManager.Instance.AddSailor(sailorType, count);
            Debug.Log(sailorType);
			// The data is read after AddSailor, so the card is built from the inventory as it
			// stands after the add.
			MySailorInventory data =  MyInventoryDataManager.Instance.GetMySailorData(sailorType);
			item.SetData(data, count);
			item.FreeBoxOpen();
		}
		else
		{
			GameObject go = Instantiate(moneySrc, slots[number]);
            objList.Add(go);

			UI_ItemSlot item = go.GetComponent<UI_ItemSlot>();
			PlayerInfo.Instance.waitActionDiamond = true;
			item.SetData(EMonenyType.diamond, 10);
			PlayerInfo.Instance.AddMoney(EMonenyType.diamond,  10);
			item.FreeBoxOpen();
		}
		number++;
		if ( number <= slots.Length-1)
			slots[number].gameObject.SetActive(false);
	}
}
