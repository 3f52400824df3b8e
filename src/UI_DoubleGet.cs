/*
 * Runs a timed isGetDouble state stored as a cooldown under the GetDouble key. Active starts it,
 * Start restores it from the saved cooldown, and LateUpdate shows the time left as minutes and
 * seconds and ends the state when it runs out. Each change of state sets PlayerInfo's isGetDouble
 * flag, swaps the active and inactive objects, and saves.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_DoubleGet : MonoBehaviour
{
    [SerializeField]
    private GameObject inactiveObj;

    [SerializeField]
    private GameObject activeObj;

    [SerializeField]
    private Text leftTimeText;

    private const string Key = "GetDouble";

    private const string TimeFormat = "{0}:{1}";

    private bool isActive = false;

    public void Active()
    {
        Success();
    }

    private void Success()
    {
        // 1801 seconds: thirty minutes plus one second.
        CoolTimeManager.AddCooltimeSecondFromNow(Key, 1801);
        inactiveObj.SetActive(false);
        activeObj.SetActive(true);
        PlayerInfo.Instance.myData.isGetDouble = true;
        isActive = true;
        PlayerInfo.Instance.SaveData();
    }

    private void Start()
    {
        var time = CoolTimeManager.GetLeftCoolTime(Key);
        if (time.TotalSeconds > 0)
        {
            isActive = true;
            PlayerInfo.Instance.myData.isGetDouble = true;
            inactiveObj.SetActive(false);
            activeObj.SetActive(true);
            // Example: 754 seconds left shows "12:34". Minutes come from TotalMinutes, so anything
            // over an hour shows 60 or more.
            leftTimeText.text = string.Format(TimeFormat, ((int)time.TotalMinutes).ToString("D2"),
                ((int)(time.TotalSeconds % 60)).ToString("D2"));
        }
        else
        {
            isActive = false;
            PlayerInfo.Instance.myData.isGetDouble = false;
            inactiveObj.SetActive(true);
            activeObj.SetActive(false);
        }

        PlayerInfo.Instance.SaveData();
    }

    private void LateUpdate()
    {
        if (!isActive) return;

        var time = CoolTimeManager.GetLeftCoolTime(Key);
        // The text for the final frame is written before the check below ends the state.
        leftTimeText.text = string.Format(TimeFormat, ((int)time.TotalMinutes).ToString("D2"),
            ((int)(time.TotalSeconds % 60)).ToString("D2"));
        if (time.TotalSeconds <= 0)
        {
            isActive = false;
            PlayerInfo.Instance.myData.isGetDouble = false;
            inactiveObj.SetActive(true);
            activeObj.SetActive(false);
            PlayerInfo.Instance.SaveData();
        }
    }
}
