/*
 * Keeps a list of upgrade slots, one per sub-ship type in a fixed order, in step with player
 * money. Each enable destroys and rebuilds every slot and subscribes Refresh to money changes.
 * Disable removes that subscription, so handlers do not pile up across enable cycles.
 */
using System.Collections.Generic;
using UnityEngine;

public class UI_ShipUpgradeSlotManager : MonoBehaviour
{
    /// <summary>
    /// Hides the inherited transform property; it is filled in Awake.
    /// </summary>
    [HideInInspector]
    public Transform transform;

    [SerializeField]
    GameObject slotSrc = default;

    List<UI_ShipUpgradeSlot> slotList = new List<UI_ShipUpgradeSlot>();

    List<EShipType> spawnShipType = new List<EShipType>();

    private void Awake()
    {
        transform = GetComponent<Transform>();

        // Awake runs before the first OnEnable, so this list is complete when ReGenerate first
        // runs; slots are created in this order.
        spawnShipType.Add(EShipType.Normal);
        spawnShipType.Add(EShipType.Rapid);
        spawnShipType.Add(EShipType.Cannon);
        spawnShipType.Add(EShipType.Gas);
        spawnShipType.Add(EShipType.Guide);
        spawnShipType.Add(EShipType.Multi);
    }
    private void OnEnable()
    {
        ReGenerate();
        PlayerInfo.Instance.onMoneyModify += Refresh;
    }

    private void OnDisable()
    {
        PlayerInfo.Instance.onMoneyModify -= Refresh;
    }
    private void Generate()
    {
        for (int i = 0; i < spawnShipType.Count; i++)
        {
            UI_ShipUpgradeSlot slot = Instantiate(slotSrc, transform).GetComponent<UI_ShipUpgradeSlot>();
            slot.SetData(spawnShipType[i]);
            slotList.Add(slot);
        }
    }

    private void AllDelete()
    {
        for (int i = 0; i < slotList.Count; i++)
        {
            Destroy(slotList[i].gameObject);
        }

        slotList.Clear();
    }

    public void ReGenerate()
    {
        AllDelete();

        Generate();
    }

    public void Refresh()
    {
        foreach (var item in slotList)
        {
            item.DataRefresh();
        }
    }
}
