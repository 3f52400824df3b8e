/*
 * Shows a panel for the selected gate: its world number and either the count of enemies left or a
 * cleared state. When the panel is enabled it closes the chest panel and fades in. Once the
 * cleared state is shown, the panel hides itself after eight seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UI_GateEnemyStatus : MonoBehaviour
{
    [SerializeField] private Text islandNameText;
    [SerializeField] private Text leftCountText;
    [SerializeField] private GameObject notClearObj;
    [SerializeField] private GameObject clearObj;
    private CanvasGroup myCanvas;
    private Gate selectedGate;

    void Awake()
    {
        myCanvas = GetComponent<CanvasGroup>();
    }

    public void SetGate(Gate gate)
    {
        selectedGate = gate;
        islandNameText.text = $"World {gate.gateStatus.worldNum} Gate";
        TextRefresh();
    }

    void OnEnable()
    {
        // The chest panel is closed first so the two panels never show at the same time.
        if (UI_Manager.Instance.ui_mainGame.ui_chestPanel.IsOpen)
            UI_Manager.Instance.ui_mainGame.ui_chestPanel.Close();

        myCanvas.alpha = 0;
        myCanvas.DOFade(1, 0.5f);
    }

    void OnDisable()
    {
        // Clearing the gate makes any TextRefresh call while the panel is hidden return without
        // doing anything.
        selectedGate = null;
    }

    public void TextRefresh()
    {
        if (selectedGate == null)
            return;

        if (selectedGate.AliveEnemyCount == 0)
        {
            notClearObj.SetActive(false);
            clearObj.SetActive(true);
            // Invoke runs on scaled time, so the eight-second hide waits while the game is paused.
            Invoke("AutoInActive", 8);
        }
        else
        {
            notClearObj.SetActive(true);
            clearObj.SetActive(false);
            leftCountText.text = $"{selectedGate.AliveEnemyCount}/{selectedGate.TotalEnemyCount}";
        }
    }

    void AutoInActive()
    {
        this.gameObject.SetActive(false);
    }
}
