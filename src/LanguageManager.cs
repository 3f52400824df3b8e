/*
 * Holds one persistent localization table and font list, and answers text and font lookups for UI
 * components. On the first Awake it becomes the shared Instance and fills the word table from the
 * localization sheet if the inspector left it empty. It then picks the language from the saved
 * player choice or the system setting, and picks a font to match. Later instances destroy their
 * own game object. Text and font lookups both try the current language first, then
 * defaultLanguage.
 */
using System;
using UnityEngine;

public class LanguageManager : MonoBehaviour
{
    public static LanguageManager Instance
    {
        get;
        private set;
    }

    [SerializeField] private  Localization localizationSheetData;
    public LanguageMode mode;
    public Word[] words;
    public SystemLanguage language;
    public SystemLanguage defaultLanguage;

    [Serializable]
    public struct Fonts
    {
        public SystemLanguage lang;
        public Font font;
    }
    public Fonts[] fonts;
    private Font currentFont;
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;

            // Words not baked in the inspector are built from the same sheet at start.
            if (words == null || words.Length == 0)
                GetSheetData();

            // PlayerInfo.Instance must already exist here. A saved manual choice beats the
            // inspector mode because the mode becomes MANUAL before the AUTO check below.
            if (PlayerInfo.Instance.myData.isChangeLanguage == true)
            {
                language = PlayerInfo.Instance.myData.selectedLanguage;
                mode = LanguageMode.MANUAL;
            }

            if (mode.Equals(LanguageMode.AUTO))
            {
                language = Application.systemLanguage;
            }

            // The font is chosen only after the language is final, so it matches the language that
            // translate uses.
            setCurrentFont();

            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// The context menu entry lets this run from the inspector, baking the table into words ahead
    /// of time.
    /// </summary>
    [ContextMenu("시트아이템 긁어오기")]
    private void GetSheetData()
    {
        if(localizationSheetData == null)
            localizationSheetData = Resources.Load<Localization>("Data/Localization");

        // Rebuilds the whole table. Each sheet row becomes one word whose id is the row key, with
        // exactly two translations: English first, then Korean.
        words = new Word[localizationSheetData.dataArray.Length];

        for (int i = 0; i < localizationSheetData.dataArray.Length; i++)
        {
            LocalizationData localData = localizationSheetData.dataArray[i];

            words[i].id = localData.Key;
            words[i].str = new Translated[2];
            words[i].str[0].lang = SystemLanguage.English;
            words[i].str[0].str = localData.En;
            words[i].str[1].lang = SystemLanguage.Korean;
            words[i].str[1].str = localData.Ko;
        }
    }
    

    //Select font for a language in "fonts" variable. If there is no lang info, set default font
    public void setCurrentFont()
    {
        for (int i = 0; i < fonts.Length; i++)
        {
            if (fonts[i].lang.Equals(language))
            {
                this.currentFont = fonts[i].font;
                return;
            }
        }

        // Reached only when there is no font for the current language. If defaultLanguage has none
        // either, currentFont keeps whatever it held before.
        for (int i = 0; i < fonts.Length; i++)
        {
            if (fonts[i].lang.Equals(defaultLanguage))
            {
                this.currentFont = fonts[i].font;
                Debug.Log("Set current font FAIL, Set Default font");
                return;
            }
        }


    }


    /// <summary>
    /// Works in two linear passes: find the word by id, then pick its translation. An unknown id
    /// returns the literal text "Invalid word ID", which Translator and UI_Tips put on screen as
    /// is.
    /// </summary>
    public String translate(string id)
    {

        int foundIndex = this.indexOf(id);
        if (foundIndex.Equals(-1))
        {
            Debug.Log("Invalid word ID");
            return "Invalid word ID";
        }
        else
            return getTranslated(foundIndex);
    }

    private int indexOf(string id)
    {
        for (int i = 0; i < words.Length; i++)
        {
            if (words[i].id.Equals(id))
            {
                return i;
            }
        }
        return -1;
    }

    private String getTranslated(int index)
    {
        Word word = words[index];
        for (int i = 0; i < word.str.Length; i++)
        {
            if (word.str[i].lang.Equals(language))
            {
                return word.str[i].str;
            }
        }

        //Get default language word
        for (int i = 0; i < word.str.Length; i++)
        {
            if (word.str[i].lang.Equals(defaultLanguage))
            {
                return word.str[i].str;
            }
        }
        // Returns an empty string when neither the current language nor the default language has
        // an entry for this word.
        Debug.Log("There is no translated default words");
        return "";
    }

    public Font getLanguageFont()
    {
        return this.currentFont;
    }

    /// <summary>
    /// Unlike setCurrentFont, this leaves the stored font alone and returns null when neither the
    /// given language nor defaultLanguage has a font.
    /// </summary>
    public Font getLanguageFont(SystemLanguage lan)
    {
        for (int i = 0; i < fonts.Length; i++)
        {
            if (fonts[i].lang.Equals(lan))
            {
                return fonts[i].font;
            }
        }

        //Get default language font
        for (int i = 0; i < fonts.Length; i++)
        {
            if (fonts[i].lang.Equals(defaultLanguage))
            {
                Debug.Log("Set current font FAIL, Set Default font");
                return fonts[i].font;
            }
        }
        return null;
    }

    public void logAllText(SystemLanguage lang)
    {
        Debug.Log("All " + lang + " Text : " + getAllText(lang));
    }


    public void logAllTextUnique(SystemLanguage lang)
    {
        getAllText(lang);
    }

    //Return all text of specific language
    private String getAllText(SystemLanguage lang)
    {
        // Joins every matching translation in table order with no separator, so the words "Hi" and
        // "Bye" give "HiBye".
        string str = "";
        for (int i = 0; i < words.Length; i++)
        {
            for (int j = 0; j < words[i].str.Length; j++)
            {
                if (words[i].str[j].lang.Equals(lang))
                {
                    str += words[i].str[j].str;
                }
            }
        }
        return str;
    }
}
