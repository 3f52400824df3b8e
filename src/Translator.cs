using UnityEngine;
using UnityEngine.UI;

//Add this component to text UI.
//After adding it and write ID,
//It automatically translate its text on run time.
public class Translator : MonoBehaviour
{
    public string wordId;

    /// <summary>
    /// Runs once in Awake, so LanguageManager.Instance must already exist, and later language
    /// changes are not applied.
    /// </summary>
    void Awake()
    {
        Text text = GetComponent<Text>();
        text.text = LanguageManager.Instance.translate(wordId);
        text.font = LanguageManager.Instance.getLanguageFont();
    }
}
