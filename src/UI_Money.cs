/*
 * Shows a currency icon next to a formatted amount. Awake looks for the Text and the Image on this
 * object, then in its children, and replaces any serialized references. SetMoney gets the icon
 * from UI_Manager and formats the amount with Numbering.Convert.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Money : MonoBehaviour
{
    [SerializeField]
    private Text myText;
    [SerializeField]
    private Image iconimage;

    private void Awake()
    {
        myText = GetComponent<Text>();
        if (myText == null) myText = GetComponentInChildren<Text>();

        iconimage = GetComponent<Image>();
        if (iconimage == null) iconimage = GetComponentInChildren<Image>();
    }

    public void SetMoney(EMonenyType type, long moneyAmount)
    {
        iconimage.sprite = UI_Manager.Instance.GetMoneyIcon(type);
        myText.text = Numbering.Convert(moneyAmount);
    }
}
