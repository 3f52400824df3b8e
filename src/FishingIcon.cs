/*
 * Keeps a canvas icon over a world position and fades it with DOTween. Start caches the camera and
 * the parent canvas size and hides the icon; after that, SetPosition maps each world point onto
 * the canvas and SetActive toggles visibility.
 */
using UnityEngine;
using DG.Tweening;

public class FishingIcon : MonoBehaviour
{
    [HideInInspector] public RectTransform rectTransform;

    Camera mainCamera;

    Vector2 sizeDelta;

    CanvasGroup canvasGroup;

    [HideInInspector] public bool isActive = true;

    void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        canvasGroup = GetComponent<CanvasGroup>();
    }

    void Start()
    {
        mainCamera = Camera.main;

        sizeDelta = GetComponentInParent<Canvas>().GetComponent<RectTransform>().sizeDelta;

        // Setting true first lets the call below pass its guard, so the icon starts hidden through
        // a fade-out.
        isActive = true;
        SetActive(false);
    }

    public void SetActive(bool active)
    {
        if (isActive == active) return;
        isActive = active;


        if (isActive)
        {
            gameObject.SetActive(true);
            // Killing the running fade drops its OnComplete, so a pending fade-out can't
            // deactivate an icon that was just shown again.
            canvasGroup.DOKill();
            canvasGroup.alpha = 0f;
            canvasGroup.DOFade(1f, 0.4f);
        }
        else
        {
            canvasGroup.DOKill();
            canvasGroup.DOFade(0f, 0.4f).OnComplete(() => gameObject.SetActive(false));
        }
    }

    public void SetPosition(Vector3 pos)
    {
        if (mainCamera == null)
        {
            // When the camera is missing, this call only fetches it and places nothing;
            // positioning resumes on the next call.
            mainCamera = Camera.main;
            return;
        }

        if (!mainCamera.gameObject.activeSelf) return;

        Vector3 viewportPos = mainCamera.WorldToViewportPoint(pos);
        // Viewport coordinates run 0 to 1 and scale by canvas size, so (0.5, 0.5) on a 1080x1920
        // canvas gives (540, 960).
        Vector2 finalPos = new Vector2(viewportPos.x * sizeDelta.x, viewportPos.y * sizeDelta.y);

        rectTransform.anchoredPosition = finalPos;
    }
}
