/*
 * Shows a random localized tip each time the text is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Tips : MonoBehaviour
{
    private Text myText;

    void Awake()
    {
        myText = GetComponent<Text>();
        myText.font = LanguageManager.Instance.getLanguageFont();
    }

    void OnEnable()
    {
        // Range 0 to 16 gives ids tip_00 to tip_16.
        int tipIndex = UnityEngine.Random.Range(0, 17);
        myText.text = "Tip: " + LanguageManager.Instance.translate(string.Format("tip_{0:D2}",tipIndex));
    }
}
