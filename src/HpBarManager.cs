/*
 * Spawns health bars from a big or small prefab under a shared pivot and fades all of them
 * together through one CanvasGroup.
 */
using UnityEngine;
using DG.Tweening;

public class HpBarManager : MonoBehaviour
{
    public static HpBarManager Instance;

    [SerializeField] Transform pivot;
    [SerializeField] GameObject barBigSrc, barSmallSrc;

    CanvasGroup myCanvasGroup;

    void Awake()
    {
        Instance = this;
        myCanvasGroup = GetComponent<CanvasGroup>();
    }

    public HpBar Generate(ELayerType type, bool isBig = false)
    {
        GameObject barObj = null;

        if (isBig)
        {
            barObj = barBigSrc;
        }
        else
        {
            barObj = barSmallSrc; 
        }

        GameObject obj = Instantiate(barObj, pivot);

        var hpBar = obj.GetComponent<HpBar>();
        // Tinting happens here, so callers receive a bar already coloured for its side.
        hpBar.SetType(type);

        return hpBar;
    }

    public void SetActive(bool active)
    {
        // Killing the running fade first drops any pending OnComplete, so showing right after
        // hiding won't let the old fade-out deactivate the pivot.
        myCanvasGroup.DOKill();

        if(active)
        {
            pivot.gameObject.SetActive(true);
            myCanvasGroup.alpha = 0f;
            myCanvasGroup.DOFade(1f, 0.6f);
        }
        else
        {
            myCanvasGroup.DOFade(0f, 0.6f).OnComplete(() => pivot.gameObject.SetActive(false));
        }
    }
}
