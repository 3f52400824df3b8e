/*
 * Lets the player pick a cube number and a world number, each clamped to 1 through 6 by the check
 * methods. Go then saves them and reloads MainGame behind a black screen.
 */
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

    public void CubeNumberCheck()
    {
        int cubeNum = int.Parse(cubeInputField.text);
        // For example, "9" becomes 6 and "0" becomes 1.
        cubeNum = Mathf.Clamp(cubeNum, 1, 6);

        cubeInputField.text = "" + cubeNum;
    }

    public void WorldNumberCheck()
    {
        int worldNum = int.Parse(worldInputField.text);
        worldNum = Mathf.Clamp(worldNum, 1, 6);

        worldInputField.text = "" + worldNum;
    }

    public void Go()
    {
        int cubeNum, worldNum;
        // Go does no clamping; it only refuses to continue unless both fields hold whole numbers.
        if (!int.TryParse(cubeInputField.text, out cubeNum) || !int.TryParse(worldInputField.text, out worldNum))
            return;
        UI_Manager.Instance.WorldMapSetActive(false);

        PlayerInfo.Instance.myData.selectedCubeNum = cubeNum;
        PlayerInfo.Instance.myData.selectedWorldNum = worldNum;
        PlayerInfo.Instance.SaveData();
        // The scene load waits for the black screen callback.
        UI_Manager.Instance.BlackScreenOn(1.5f, delegate ()
        {
            SceneManager.LoadScene("MainGame");
        }, true);

     }
}
