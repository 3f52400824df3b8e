/*
 * Opening shows the map camera and popup and pauses scaled time; closing turns the camera off,
 * resumes time and enters formation mode.
 */
using UnityEngine;

public class UI_MiniMapController : MonoBehaviour
{
    [SerializeField] private GameObject mapPopupObj;
    [SerializeField] private GameObject mapCamera;

    public void MapPopupOpen()
    {
        mapCamera.SetActive(true);
        mapPopupObj.SetActive(true);
        Time.timeScale = 0;
    }

    public void MapPopupClose()
    {
        mapCamera.SetActive(false);
        Time.timeScale = 1;
        UI_Manager.Instance.FormationMode(true);
    }
}
