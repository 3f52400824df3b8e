/*
 * One language entry. SetSystemLanguage stores the language, applies the LanguageManager font for
 * it, and writes the language's own name for English, Japanese, Korean and Chinese, leaving the
 * text unchanged for other languages. SelectThisLanguage switches LanguageManager to manual mode,
 * saves the choice to player data and reloads MainGame behind a black screen.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UI_LanguageSlot : MonoBehaviour
{
    [SerializeField]
    private Text myText;

    private SystemLanguage myLanguage;

    private void Awake()
    {
        // Replaces the serialized reference with the first Text on this object or its children.
        myText = GetComponentInChildren<Text>();
    }

    public void SetSystemLanguage(SystemLanguage lan)
    {
        myLanguage = lan;
        myText.font = LanguageManager.Instance.getLanguageFont(lan);
        switch(lan)
        {
            case SystemLanguage.English:
                {
                    myText.text = "English";
                }
                break;
            case SystemLanguage.Japanese:
                {
                    myText.text = "日本語";
                }
                break;
            case SystemLanguage.Korean:
                {
                    myText.text = "한국어";
                }
                break;
            case SystemLanguage.Chinese:
                {
                    myText.text = "中國語";
                }
                break;
        }
    }

    public void SelectThisLanguage()
    {
        // Picking the language already in use does nothing, so no reload happens.
        if (myLanguage == LanguageManager.Instance.language) return;

        LanguageManager.Instance.language = myLanguage;
        LanguageManager.Instance.mode = LanguageMode.MANUAL;
        PlayerInfo.Instance.myData.isChangeLanguage = true;
        PlayerInfo.Instance.myData.selectedLanguage = myLanguage;
        // The choice and the manual mode are stored before the scene reload, so the reloaded
        // MainGame can read them.
        LanguageManager.Instance.setCurrentFont();
        UI_Manager.Instance.BlackScreenOn(0.4f, () => 
        {
            SceneManager.LoadScene("MainGame");
        }, true);
    }
}
