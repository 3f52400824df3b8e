using UnityEngine;
using DG.Tweening;

/// <summary>
/// Shifts the camera pivot while the lower upgrade menu is open, so the fleet stays in view above
/// the menu, and moves it back when the menu closes. The menu's open/close events
/// (UI_MainUpgradeMenu.openEvnets/closeEvnets) call these; docking calls CombackCameraPivot.
/// </summary>
public class CameraMoveOpenMenu : MonoBehaviour
{
    [SerializeField] private Transform cameraPivot;
    [SerializeField] private Vector3 openOffset = new Vector3(0f, 0f, -20f);
    [SerializeField] private float duration = 0.3f;

    private Vector3 originalLocalPosition;

    private void Awake()
    {
        if (cameraPivot == null)
        {
            cameraPivot = transform;
        }
        originalLocalPosition = cameraPivot.localPosition;
    }

    public void MoveCameraPivot()
    {
        cameraPivot.DOKill();
        // Unscaled, like the menu slide, so it also moves while the game is paused.
        cameraPivot.DOLocalMove(originalLocalPosition + openOffset, duration).SetUpdate(true);
    }

    public void CombackCameraPivot()
    {
        cameraPivot.DOKill();
        cameraPivot.DOLocalMove(originalLocalPosition, duration).SetUpdate(true);
    }
}
