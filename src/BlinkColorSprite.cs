/*
 * Flashes a SpriteRenderer between originalColor and targetColor while enabled, with fades and
 * pauses measured in scaled time, so the flashing freezes when Time.timeScale is zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BlinkColorSprite : MonoBehaviour
{
    public float blinkIntervalTime = 0.2f;
    public float blinkStopTime = 0.05f;
    public Color originalColor = Color.white;
    public Color targetColor = Color.red;
    public bool isUnScaledTime = true;

    SpriteRenderer mySprite;
    float blinkTotalTime = 0f;

    private void Awake()
    {
        mySprite = GetComponent<SpriteRenderer>();
        if(mySprite == null)
        {
            mySprite = GetComponentInChildren<SpriteRenderer>();
        }
    }
    private void OnEnable()
    {
        StartCoroutine("BlinkCoroutine");
    }

    private void OnDisable()
    {
        StopCoroutine("BlinkCoroutine");
    }

    bool visibleOn = false;
    IEnumerator BlinkCoroutine()
    {
        Color color = Color.white;


        // The pause is built once per coroutine start, so blinkStopTime changes apply only after
        // the next enable.
        WaitForSeconds wait = new WaitForSeconds(blinkStopTime);

        if (mySprite != null)
        {
            color = mySprite.color;
        }

        while (true)
        {
            blinkTotalTime += Time.deltaTime;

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

            // With the defaults and visibleOn false, the color fades from red to white over 0.2 s;
            // progress 0.5 gives (1, 0.5, 0.5).
            color = Color.Lerp(end, start, progress);

            if (mySprite != null)
            {
                mySprite.color = color;
            }

            // Each flip resets the timer and reverses direction, then waits 0.05 s by default plus
            // one frame before fading back.
            if (blinkTotalTime >= blinkIntervalTime)
            {
                blinkTotalTime = 0;
                visibleOn = !visibleOn;
                yield return wait;
            }

            yield return null;
        }
    }
}
