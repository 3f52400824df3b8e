/*
 * Confirmation popup for docking at an island. It pauses the game on enable and shows the island's
 * name, or "Island" plus the island id when the name is empty. Enter fades to black before calling
 * GameManager.InIsland, runs the yes callback, restores the time scale and shows an interstitial
 * ad.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_EnterIslandPopup : MonoBehaviour {
	[SerializeField]
	private Text islandText;

	private UnityEngine.Events.UnityAction yesEvent;
	private Docking selectedDock;
	private float prevTimeScale;

    private void OnEnable()
    {
        prevTimeScale = Time.timeScale;
        Time.timeScale = 0;
    }

	public void SetDock(Docking dock, UnityEngine.Events.UnityAction yesCallback)
    {
        selectedDock = dock;
        yesEvent = yesCallback;
        if (selectedDock.myIsland.status.nameText.Equals(""))
        {
            islandText.text = "Island "+ selectedDock.myIsland.status.islandId;
        }
        else
        {
            islandText.text = selectedDock.myIsland.status.nameText;
        }
    }

	public void Enter()
	{
        UI_Manager.Instance.BlackScreenOn(0.4f, () => GameManager.Instance.InIsland(selectedDock));
		selectedDock.OverlapCheckClear();
		if (yesEvent!=null)yesEvent.Invoke();
		Close();
        MoPubAdManager.Instance.ShowInterstitialAd();
    }

	public void Close()
	{
		// Restores the time scale that OnEnable saved; Enter relies on this as well, because it
		// closes through here.
		Time.timeScale = prevTimeScale;
		GetComponent<PopupAction>().Close();
	}
}
