using UnityEngine;
using DG.Tweening;

/// <summary>
/// On a popup root. Close shrinks the popup on unscaled time and then deactivates it, so the
/// caller's code after Close still runs. It is opened again with SetActive(true), at full size.
/// </summary>
public class PopupAction : MonoBehaviour
{
    [SerializeField] private float closeDuration = 0.15f;

    private Vector3 originalScale;
    private bool isClosing = false;

    private void Awake()
    {
        originalScale = transform.localScale;
    }

    private void OnDisable()
    {
        // Hidden by someone else mid-close: stop the tween so it cannot hide the popup again
        // after it is reopened.
        if (isClosing)
        {
            isClosing = false;
            transform.DOKill();
            transform.localScale = originalScale;
        }
    }

    public void Close()
    {
        if (!gameObject.activeInHierarchy)
        {
            gameObject.SetActive(false);
            return;
        }
        if (isClosing)
        {
            return;
        }
        isClosing = true;

        transform.DOKill();
        // SetUpdate(true): popups are often closed while the game is paused.
        transform.DOScale(originalScale * 0.8f, closeDuration).SetUpdate(true).OnComplete(() =>
        {
            isClosing = false;
            gameObject.SetActive(false);
            transform.localScale = originalScale;
        });
    }
}
