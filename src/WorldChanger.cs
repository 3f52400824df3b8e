using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class WorldChanger : MonoBehaviour
{
    [SerializeField]
	private InputField cubeInputField;
    [SerializeField]
	private InputField worldInputField;

    /// <summary>
    /// Clamps the typed value to 1..6 and writes it back. int.Parse throws on empty or non-numeric
    /// text.
    /// </summary>
    public void CubeNumberCheck()
    {
        int cNum = int.Parse(cubeInputField.text);
        cNum = Mathf.Clamp(cNum, 1, 6);

        cubeInputField.text = "" + cNum;
    }

    public void WorldNumberCheck()
    {
        int wNum = int.Parse(worldInputField.text);
        wNum = Mathf.Clamp(wNum, 1, 6);

        worldInputField.text = "" + wNum;
    }

    public void Go()
    {
        int cNum, wNum;
        if (!int.TryParse(cubeInputField.text, out cNum) || !int.TryParse(worldInputField.text, out wNum))
            return;
        UI_Manager.Instance.WorldMapSetActive(false);

        // The selection is saved before the 1.5 second fade, after which MainGame loads.
        PlayerInfo.Instance.myData.selectedCubeNum = cNum;
        PlayerInfo.Instance.myData.selectedWorldNum = wNum;
        PlayerInfo.Instance.SaveData();
        UI_Manager.Instance.BlackScreenOn(1.5f, delegate ()
        {
            SceneManager.LoadScene("MainGame");
        }, true);

     }
}
