/*
 * Backs the settings popup. While enabled it freezes game time, and on disable it restores the
 * previous time scale. For music and effects it shows the button that would toggle the current
 * state. Each toggle swaps those two buttons, updates the saved preference on PlayerInfo and
 * starts or stops the matching audio. The other handlers forward cloud save or load and open
 * external links.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class UI_SettingPopup : MonoBehaviour
{
    [SerializeField] GameObject btnBgmOff;
    [SerializeField] GameObject btnBgmOn;

    [SerializeField] GameObject btnSfxOff;
    [SerializeField] GameObject btnSfxOn;

    float prevTimescale;

    private void OnEnable()
    {
        prevTimescale = Time.timeScale;
        // Stores the scale first so closing returns to it, even if it was not 1.
        Time.timeScale = 0;

        if(PlayerInfo.Instance.myData.isMusicOn)
        {
            // With music on, the Off button is the one shown.
            btnBgmOn.SetActive(false);
            btnBgmOff.SetActive(true);
        }
        else
        {
            btnBgmOn.SetActive(true);
            btnBgmOff.SetActive(false);
        }
        if (PlayerInfo.Instance.myData.isSoundOn)
        {
            btnSfxOn.SetActive(false);
            btnSfxOff.SetActive(true);
        }
        else
        {
            btnSfxOn.SetActive(true);
            btnSfxOff.SetActive(false);
        }
    }
    private void OnDisable()
    {
        Time.timeScale = prevTimescale;
    }

    public void BgmOff()
    {
        btnBgmOff.SetActive(false);
        btnBgmOn.SetActive(true);
        PlayerInfo.Instance.MusicOff();
        BGMManager.Instance.StopBGM();

        AudioManager.PlayButtonClick();
    }

    public void BgmOn()
    {
        btnBgmOff.SetActive(true);
        btnBgmOn.SetActive(false);
        GameManager.Instance.MusicOn();
        PlayerInfo.Instance.MusicOn();

        AudioManager.PlayButtonClick();
    }

    public void SfxOff()
    {
        // Unlike the other toggles, this one plays no click sound.
        btnSfxOff.SetActive(false);
        btnSfxOn.SetActive(true);
        PlayerInfo.Instance.SoundOff();
        AudioManager.Instance.SFXStop();
    }

    public void SfxOn()
    {
        btnSfxOff.SetActive(true);
        btnSfxOn.SetActive(false);
        PlayerInfo.Instance.SoundOn();
        AudioManager.Instance.SFXStart();

        AudioManager.PlayButtonClick();
    }

    public void CloudUpload()
    {
        GoogleCloudManager.Instance.GoogleCloudSave();
    }

    public void CloudDownload()
    {
        GoogleCloudManager.Instance.GoogleCloudLoad();
    }

    public void OpenUrl(string url)
    {
        Application.OpenURL(url);
    }

    public void OpenRateUs()
    {
        Application.OpenURL("market://details?id=com.beldavo.goodpirate");
    }
}
