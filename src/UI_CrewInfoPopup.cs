/*
 * Stores a sailor's inventory entry and forwards it to the embedded crew slot view for display.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UI_CrewInfoPopup : MonoBehaviour
{
    [SerializeField] UI_InvenCrewSlot invenCrew;

    [SerializeField] Image[] skillBgImage;
    [SerializeField] Text[] skillNameText;
    [SerializeField] Text[] skillContent;

    MySailorInventory myData;

    public void SetData(MySailorInventory data)
    {
        myData = data;
        invenCrew.SetData(myData);
    }
}
