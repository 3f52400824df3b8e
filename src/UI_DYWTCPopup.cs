/*
 * Confirmation popup for putting one crew card into the ship info popup's selection. SetCrewData
 * must run before Change, which tries the add and then closes the popup.
 */
using UnityEngine;

public class UI_DYWTCPopup : MonoBehaviour {
    [SerializeField]
    private UI_ShipSelectCrewSlot crewSlot;

    private UI_ShipSelectCrewSlot selectedCrewSlot;
    private MySailorInventory selectedCrewData;

    public void SetCrewData(UI_ShipSelectCrewSlot slotData) {
        selectedCrewSlot = slotData;
        selectedCrewData = selectedCrewSlot.myData;
        crewSlot.SetData(selectedCrewData);
    }

    public void Change() {
        if(UI_Manager.Instance.ui_mainGame.ui_shipInfoPopup.AddSelectList(selectedCrewData)) {
            // The card is marked only when the add is accepted. SendMessage is what reaches
            // CheckOn, which is private on the card.
            selectedCrewSlot.SendMessage("CheckOn");
        }
        GetComponent<PopupAction>().Close();

    }
}
