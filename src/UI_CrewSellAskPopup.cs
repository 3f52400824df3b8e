/*
 * Confirmation dialog that shows the crews about to be sold. SetList instantiates one card per
 * entry under pivotTrans, spreads them across a 530-unit row, and fills in the message and the
 * formatted price. OnDisable destroys those cards, so each opening starts empty. Sell forwards to
 * the crew popup and closes this dialog through its PopupAction.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_CrewSellAskPopup : MonoBehaviour
{
    [SerializeField] private Text priceText;

    [SerializeField] private Transform pivotTrans;

    [SerializeField] private GameObject cardSrc;

    [SerializeField] private Text sellMessage;



    /// <summary>
    /// Without this cleanup, cards from an earlier opening would pile up under the next list.
    /// </summary>
    private void OnDisable()
    {
        foreach(GameObject go in cardList)
        {
            Destroy(go);
        }

        cardList.Clear();
    }

    private List<GameObject> cardList = new List<GameObject>();
    public void SetList(List<MySailorInventory> list, long price)
    {
        for (int i = 0; i < list.Count; i++)
        {
            GameObject go = Instantiate(cardSrc, pivotTrans);

            go.GetComponent<UI_InvenCrewSlot>().SetData(list[i]);

            RectTransform rt = go.GetComponent<RectTransform>();

            if (list.Count == 1)
            {
                rt.anchoredPosition = Vector2.zero;
            }
            else
            {
                // The offset uses integer division. With 3 cards the step is 265, giving x = -265,
                // 0, 265. With 4 cards the step is 176, so the last card lands at 263. A single
                // card is centred instead, which also avoids dividing by zero.
                rt.anchoredPosition = new Vector2(-265 + (530/(list.Count - 1)) * i, 0);
            }
            cardList.Add(go);
        }


        if(list.Count > 1)
        {
            sellMessage.text = string.Format("Sell {0} Crews?", list.Count);
        }
        else
        {
            sellMessage.text = "Sell this Crew?";
        }

        priceText.text = Numbering.Convert(price);
    }

    public void Sell()
    {
        UI_Manager.Instance.ui_mainGame.ui_crewPopup.Sell();
        GetComponent<PopupAction>().Close();
    }

}
