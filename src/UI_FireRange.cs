/*
 * Draws a flat range indicator on the ground under a followed transform and sizes and fills its
 * circle images from a range, an arc angle and a cooldown ratio. Its visibility follows the main
 * game's guide toggle through a delegate subscribed in Start and removed in OnDestroy.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.PlayerLoop;
using UnityEngine.UI;

public class UI_FireRange : MonoBehaviour
{

    [HideInInspector] public Transform transform;
    [SerializeField] private Image[] allCircles;
    [SerializeField] private RectTransform[] allCircleRect;
    [SerializeField] private RectTransform[] cooltimeRect;
    [SerializeField] private RectTransform leftCircleRect;
    [SerializeField] private CanvasGroup canvasGroup;

    private float range;
    private Transform targetTrans;
    private void Awake()
    {
        transform = GetComponent<Transform>();
    }

    void Start()
    {
        if (UI_Manager.Instance != null)
        {
            UI_Manager.Instance.ui_mainGame.uiToggleDelegate += SetActive;
        }

        if (UI_Manager.Instance.ui_mainGame.IsShowGuideUIToggle == false)
        {
            canvasGroup.alpha = 0.0f;
            canvasGroup.gameObject.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        if (UI_Manager.Instance != null)
        {
            UI_Manager.Instance.ui_mainGame.uiToggleDelegate -= SetActive;
        }
    }

    public void SetTargetTransform(Transform trans)
    {
        targetTrans = trans;
    }

    /// <summary>
    /// Runs after the target has moved this frame. The height is pinned at 0.15 and the forward
    /// vector is flattened, so the indicator stays level when the target pitches.
    /// </summary>
    private void LateUpdate()
    {
        if (targetTrans == null)
        {
            return;
        }
        Vector3 pos = targetTrans.position;
        pos.y = 0.15f;
        transform.position = pos;
        Vector3 dir = targetTrans.forward;
        dir.y = 0.0f;
        transform.forward = dir;
    }

    public void SetRange(float range)
    {
        // sizeDelta is a full width, so a range of 5 becomes a 10 × 10 circle.
        this.range = (range * 2.0f);
        foreach (var item in allCircleRect)
        {
            item.sizeDelta = new Vector2(this.range, this.range);
        }
    }


    public void SetAngle(float angle)
    {
        // A 90° arc gives fillAmount 0.25, and the left edge image, laid flat by the 90° X
        // rotation, turns by half the arc, here 45°.
        float ratio = angle / 360.0f;
        foreach (var item in allCircles)
        {
            item.fillAmount = ratio;
        }
        float halfAngle = angle * 0.5f;
        leftCircleRect.localRotation = Quaternion.Euler(90.0f, 0.0f, halfAngle);
    }

    public void SetCoolTime(float ratio)
    {
        // Uses the doubled range, so after SetRange(5) a ratio of 0.5 gives 5 × 5; before SetRange
        // is called the size is 0.
        float size = range * ratio;

        foreach (var item in cooltimeRect)
        {
            item.sizeDelta = new Vector2(size, size);
        }
    }

    public void SetActive(bool active)
    {
        if (active)
        {
            canvasGroup.gameObject.SetActive(true);
            // Killing the running tween stops a pending fade-out from hiding the object after it
            // was shown again, because DOKill does not run OnComplete by default.
            canvasGroup.DOKill();
            canvasGroup.DOFade(1.0f, 0.6f);
        }
        else
        {
            canvasGroup.DOKill();
            canvasGroup.DOFade(0.0f, 0.6f).OnComplete(() =>
            {
                canvasGroup.gameObject.SetActive(false);
            });
        }
    }
}
