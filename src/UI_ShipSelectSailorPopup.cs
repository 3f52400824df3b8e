/*
 * Shows a pause popup for one ship, where sailors are seated into or taken out of the ship's
 * equipSailerId seats. Opening pauses the game and animates on unscaled time. SelectShip fills in
 * the ship's name, level and icon, and while a ship is already shown, further ships wait in a
 * queue. ClosePopup shrinks and fades the panel, then shows the next queued ship or resumes time
 * and hides the popup. Seat changes are saved and then redraw both this popup's crew slots and the
 * crew and ship popup.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_ShipSelectSailorPopup : MonoBehaviour
{
    [SerializeField] CanvasGroup myCanvasGroup;
    [SerializeField] Transform panelTrans;
    [SerializeField] Image shipIconImage;
    [SerializeField] GameObject spawnCompleteObj;
    [SerializeField] Text shipNameText;
    [SerializeField] Text hpText, attackText, cannonText, speedText;

    [SerializeField] UI_CrewSelectSlotManager crewSelectSlotManager;

    public MyShipInventory selectedShip { get; private set; }

    /// <summary>
    /// Holds ships selected while another is shown; each is shown in turn as the popup closes.
    /// </summary>
    private Queue<MyShipInventory> shipQueue = new Queue<MyShipInventory>();

    void OnEnable()
    {
        Open();
    }

    private void Open()
    {
        Time.timeScale = 0.0f;
        myCanvasGroup.DOKill(false);
        myCanvasGroup.alpha = 0.0f;
        myCanvasGroup.DOFade(1.0f, 0.2f).SetUpdate(true);

        panelTrans.localScale = Vector3.one * 0.6f;
        panelTrans.DOScale(1.0f, 0.3f).SetUpdate(true).SetEase(Ease.OutQuad);
    }

    public void SelectShip(MyShipInventory select, bool isSpawn = false)
    {
        if (selectedShip != null)
        {
            shipQueue.Enqueue(select);
            return;
        }

        selectedShip = select;

        // A first seat of -1 means the packed seats are all empty, so equipped slots are built
        // only when at least one sailor sits on the ship.
        if (selectedShip.equipSailerId[0] != -1)
        {
            crewSelectSlotManager.MakeEquippedSlot(selectedShip);
        }

        var shipLevel = PlayerInfo.Instance.GetShipLevel(selectedShip.shipType);
        var baseData = ShipDataManager.Instance.GetShipBaseData(selectedShip.shipType);

        // The icon stage rises by one per hundred levels and is capped to 1..10: level 250 gives
        // 250/100 + 1 = 3.
        var stage = Mathf.Clamp((shipLevel / 100) + 1, 1, 10);

        var subData = ShipDataManager.Instance.GetSubShipData(selectedShip.shipType, (EShipSub)stage);

        if (subData == null || subData.modelSrc == null)
        {
            subData = ShipDataManager.Instance.GetSubShipData(selectedShip.shipType, EShipSub.LEVEL_01);
        }

        shipNameText.text = string.Format("{0} Lv.{1}", baseData.shipName, shipLevel);
        shipIconImage.sprite = subData.icon;
        spawnCompleteObj.SetActive(isSpawn);
    }

    public void ClosePopup()
    {
        // Clearing the ship first lets the queued ship pass the busy check in SelectShip when the
        // fade ends.
        selectedShip = null;

        panelTrans.DOScale(0.6f, 0.4f).SetUpdate(true).SetEase(Ease.InQuad);
        myCanvasGroup.DOFade(0.0f, 0.2f).SetUpdate(true).SetDelay(0.2f).OnComplete(() =>
        {
            if (shipQueue.Count > 0)
            {
                MyShipInventory ship = shipQueue.Dequeue();

                SelectShip(ship);
                Open();
            }
            else
            {
                Time.timeScale = 1.0f;
                gameObject.SetActive(false);
            }
        });
    }

    public void Refresh()
    {
        UI_Manager.Instance.ui_mainGame.ui_popupCrewShip.Refresh();
        crewSelectSlotManager.Refresh();
    }

    public void SelectSailor(MySailorInventory select)
    {
        // The sailor takes the first empty seat (-1); with every seat taken, or the sailor already
        // seated, nothing changes.
        int seat = System.Array.IndexOf(selectedShip.equipSailerId, -1);
        if (seat == -1 || System.Array.IndexOf(selectedShip.equipSailerId, (int)select.sailorType) != -1) return;
        selectedShip.equipSailerId[seat] = (int)select.sailorType;
        MyInventoryDataManager.Instance.SaveData();
        Refresh();
    }

    public void UnEquipped(MySailorInventory select)
    {
        int seat = System.Array.IndexOf(selectedShip.equipSailerId, (int)select.sailorType);
        if (seat == -1) return;
        // The later seats move up, so the seats stay packed from seat 0.
        int[] seats = selectedShip.equipSailerId;
        // For seats [3, 5, 7, -1] and seat 1, this copies two values left, giving [3, 7, -1, -1]
        // once the last seat is cleared.
        System.Array.Copy(seats, seat + 1, seats, seat, seats.Length - seat - 1);
        seats[seats.Length - 1] = -1;
        MyInventoryDataManager.Instance.SaveData();
        Refresh();
    }
}
