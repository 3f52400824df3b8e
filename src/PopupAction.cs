using UnityEngine;
using DG.Tweening;

/// <summary>
/// On a popup root. Close shrinks the popup on unscaled time and then deactivates it, so the
/// caller's code after Close still runs; opening again (SetActive(true)) restores its size.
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

    private void OnEnable()
    {
        transform.DOKill();
        transform.localScale = originalScale;
        isClosing = false;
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
