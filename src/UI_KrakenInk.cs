/*
 * Plays an ink splash on every child Image each time the object is enabled. Each image grows from
 * 0.3 to full scale while fading in, then fades out 3 seconds after it finishes growing. The
 * object deactivates itself at 5.8 seconds, just after the 5.5-second sequence ends.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UI_KrakenInk : MonoBehaviour
{
    private Image[] myInks;

    private void Awake()
    {
        myInks = GetComponentsInChildren<Image>();
        Debug.Log(myInks.Length);
    }

    private void OnEnable()
    {
        foreach (Image nowInk in myInks)
        {
            nowInk.transform.localScale =  Vector3.one * 0.3f;
            nowInk.transform.DOScale(1, 1.5f).SetEase(Ease.OutExpo)
                .OnComplete(() => { nowInk.DOColor(new Color(1, 1, 1, 0f), 1f).SetDelay(3); });
            nowInk.color = new Color(1, 1, 1, 0f);
            nowInk.DOColor(new Color(1, 1, 1, 0.741f), 0.3f);
        }

        Invoke("SelfInActive", 5.8f);
    }

    private void SelfInActive()
    {
        gameObject.SetActive(false);
    }


}
