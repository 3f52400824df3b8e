/*
 * Blank seat button that opens the ship info popup's crew order view.
 */
using UnityEngine;

public class UI_ShipSelectBlank : MonoBehaviour {
    public void OpenSelectMode() {
        UI_Manager.Instance.ui_mainGame.ui_shipInfoPopup.SetCrewSelectMode(true);
    }
}
