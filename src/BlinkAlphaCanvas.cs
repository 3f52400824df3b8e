/*
 * Makes a CanvasGroup, on this object or else a child, pulse its alpha between originalAlpha and
 * targetAlpha forever, in scaled or unscaled time, holding for blinkStopTime at each end of a
 * fade.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BlinkAlphaCanvas : MonoBehaviour
{
    public float blinkIntervalTime = 0.7f;
    public float blinkStopTime = 0.2f;
    public bool isUnScaledTime = true;
    [Range(0f, 1f)]
    public float originalAlpha = 1f;
    [Range(0f, 1f)]
    public float targetAlpha;

    CanvasGroup canvasGroup;
    /// <summary>
    /// blinkTotalTime and visibleOn are not reset on enable, so a re-enabled blink continues from
    /// the phase where it stopped.
    /// </summary>
    float blinkTotalTime = 0f;

    private void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        if(canvasGroup == null)
        {
            canvasGroup = GetComponentInChildren<CanvasGroup>();
        }
    }

    private void OnEnable()
    {
        // Stopping by name first keeps a repeated enable from running two copies of the coroutine
        // at once.
        StopCoroutine("BlinkCoroutine");
        StartCoroutine("BlinkCoroutine");
    }

    bool visibleOn = false;
    IEnumerator BlinkCoroutine()
    {
        float a = canvasGroup.alpha;

        object wait;
        if (isUnScaledTime)
        {
            wait = new WaitForSecondsRealtime(blinkStopTime);
        }
        else
        {
            wait = new WaitForSeconds(blinkStopTime);
        }

        while (true)
        {
            if (isUnScaledTime)
            {
                blinkTotalTime += Time.unscaledDeltaTime;
            }
            else
            {
                blinkTotalTime += Time.deltaTime;
            }
            float progress = Mathf.Clamp01(blinkTotalTime / blinkIntervalTime);

            float start, end;

            if (visibleOn == false)
            {
                start = originalAlpha;
                end = targetAlpha;
            }
            else
            {
                start = targetAlpha;
                end = originalAlpha;
            }

            // Lerp runs from end to start: with visibleOn false, originalAlpha 1 and targetAlpha
            // 0, progress 0.25 gives alpha 0.25, fading up toward originalAlpha.
            a = Mathf.Lerp(end, start, progress);

            if (canvasGroup != null)
            {
                canvasGroup.alpha = a;
            }

            // At the end of a fade the direction flips, then the coroutine waits blinkStopTime
            // plus one frame before the next fade.
            if (blinkTotalTime >= blinkIntervalTime)
            {
                blinkTotalTime = 0;
                visibleOn = !visibleOn;
                yield return wait;
            }

            yield return null;
        }
    }

    public void Reset()
    {
        if(canvasGroup != null)
        {
            canvasGroup.alpha = originalAlpha;
        }
    }
}
