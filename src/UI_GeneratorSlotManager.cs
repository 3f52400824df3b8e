/*
 * Fills its own transform with one UI_GeneratorSlot per ship type at Awake. While enabled, it
 * refreshes every slot whenever money changes or a crew upgrade happens, and it unsubscribes again
 * when disabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UI_GeneratorSlotManager : MonoBehaviour
{
    [HideInInspector] public Transform transform;
    [SerializeField] private GameObject slotSrc;
    private void Awake()
    {
        transform = GetComponent<Transform>();
        //13개의 생성 슬롯을 만든다.
        for (int i = 1; i < 14; i++)
        {
            // The loop runs i = 1 to 13, making 13 slots for EShipType values 1 through 13; each
            // SetData needs UI_GeneratorManager.Instance to be set already.
            var newSlot = Instantiate(slotSrc, transform).GetComponent<UI_GeneratorSlot>();
            newSlot.SetData((EShipType)i);
            slotList.Add(newSlot);
        }
    }
    private void OnEnable()
    {
        Refresh();
        PlayerInfo.Instance.onMoneyModify += this.Refresh;
        MyInventoryDataManager.Instance.UpgradeCrewAction += this.Refresh;
    }
    private void OnDisable()
    {
        PlayerInfo.Instance.onMoneyModify -= this.Refresh;
        MyInventoryDataManager.Instance.UpgradeCrewAction -= this.Refresh;
    }
    void Refresh()
    {
        foreach (var item in slotList)
        {
            item.Refresh();
        }
    }
    List<UI_GeneratorSlot> slotList = new List<UI_GeneratorSlot>();
}
