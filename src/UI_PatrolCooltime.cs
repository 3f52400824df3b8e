/*
 * Writes a given string into one Text label.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_PatrolCooltime : MonoBehaviour
{
    [SerializeField] Text myText;

    public void SetText(string str)
    {
        myText.text = str;
    }
}
