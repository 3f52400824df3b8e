/*
 * Sell confirmation for a ship. SetData stores the ship and shows its type. Sell closes this popup
 * and the ship info popup, removes the ship from the inventory, destroys its spawned sub ship if
 * one exists and rebuilds whichever ship lists are active.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_ShipSellAskPopup : MonoBehaviour {
    [SerializeField]
    private Text nameText;
    [SerializeField]
    private Text typeText;
    [SerializeField]
    private Text priceText;
    [SerializeField]
    private Image shipIcon;

    private MyShipInventory selectedShipData;

    public void SetData(MyShipInventory shipData) {
        selectedShipData = shipData;
        nameText.text = shipData.shipType.ToString();
    }

    public void Sell() {
        GetComponent<PopupAction>().Close();
        UI_Manager.Instance.ui_mainGame.ui_shipInfoPopup.GetComponent<PopupAction>().Close();

        // The spawned ship is fetched before the inventory entry is removed. A null result means
        // there is no sub ship object to destroy.
        ShipBase shipBaseData = MyInventoryDataManager.Instance.GetShipBaseData(selectedShipData);
        // Removed from the saved inventory as a ship sunk in battle is, so it does not come back.
        MyInventoryDataManager.Instance.RemoveShip(selectedShipData.id);
        if(shipBaseData != null) {
            ShipSubController shipController = shipBaseData.GetComponent<ShipSubController>();
            GameObject destroyObj = shipController.gameObject;
            if(GameManager.Instance.playerShipController.subShipList.Contains(shipController)) {
                GameManager.Instance.playerShipController.subShipList.Remove(shipController);
            }
            Destroy(destroyObj);
        }
        // The formation list is rebuilt only while it is shown, because its OnEnable rebuilds it
        // when it is next opened.
        if(UI_Manager.Instance.ui_formation.invenShipSlotManager.gameObject.activeInHierarchy) {
            UI_Manager.Instance.ui_formation.invenShipSlotManager.ReGenerate();
            UI_Manager.Instance.ui_formation.Reset();
        }
        Debug.Log(UI_Manager.Instance.ui_formation.invenShipSlotManager.gameObject.activeSelf);
        Debug.Log(UI_Manager.Instance.shipPopupSlotManager.gameObject.activeSelf);
        if(UI_Manager.Instance.shipPopupSlotManager.gameObject.activeInHierarchy) {
            UI_Manager.Instance.shipPopupSlotManager.ReGenerate();
        }
    }
}
