/*
 * Pulses an Image's color between originalColor and targetColor while enabled, pausing for
 * blinkStopTime at each end of a fade; the Image is taken from this object or, failing that, a
 * child.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BlinkColorImage : MonoBehaviour
{
    public float blinkIntervalTime = 0.7f;
    public float blinkStopTime = 0.2f;
    public Color originalColor = Color.white;
    public Color targetColor = Color.white;
    public bool isUnScaledTime = true;

    Image myImage;
    /// <summary>
    /// Elapsed fade time and visibleOn survive disabling, so the next enable resumes mid-cycle
    /// rather than restarting.
    /// </summary>
    float blinkTotalTime = 0f;

    private void Awake()
    {
        myImage = GetComponent<Image>();
        if(myImage == null)
        {
            myImage = GetComponentInChildren<Image>();
        }
    }
    private void OnEnable()
    {
        StartCoroutine("BlinkCoroutine");
    }

    private void OnDisable()
    {
        // Stopping here means a component-only disable halts the blink, as deactivating the
        // GameObject would.
        StopCoroutine("BlinkCoroutine");
    }

    bool visibleOn = false;
    IEnumerator BlinkCoroutine()
    {
        Color color = Color.white;

        if (myImage != null)
        {
            color = myImage.color;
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

            Color start, end;

            if (visibleOn == false)
            {
                start = originalColor;
                end = targetColor;
            }
            else
            {
                start = targetColor;
                end = originalColor;
            }

            // Color.Lerp goes from end to start, so with visibleOn false the color moves from
            // targetColor toward originalColor; halfway between white and red gives (1, 0.5, 0.5).
            color = Color.Lerp(end, start, progress);

            if (myImage != null)
            {
                myImage.color = color;
            }

            if (blinkTotalTime >= blinkIntervalTime)
            {
                blinkTotalTime = 0;
                visibleOn = !visibleOn;
                // The pause object is built fresh at each flip, so changes to isUnScaledTime or
                // blinkStopTime take effect at the next one.
                if (isUnScaledTime)
                {
                    yield return new WaitForSecondsRealtime(blinkStopTime);
                }
                else
                {
                    yield return new WaitForSeconds(blinkStopTime);
                }
            }
            

            yield return null;
        }
    }
}
