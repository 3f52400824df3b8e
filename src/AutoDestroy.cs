/*
 * Destroys its GameObject duration seconds after each enable, using scaled time through Invoke or,
 * when isUnscaleTime is set, a coroutine that sums Time.unscaledDeltaTime so it still runs while
 * Time.timeScale is zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AutoDestroy : MonoBehaviour
{
    public float duration = 0.6f;
    public bool isUnscaleTime;

    private void OnEnable()
    {
        if (isUnscaleTime)
        {
            StartCoroutine("Timer");
        }
        else
        {
            Invoke("Die", duration);
        }
    }

    IEnumerator Timer () 
    { 
        float totalTime = 0;
        while (true)
        {
            totalTime += Time.unscaledDeltaTime;
            if (totalTime >= duration)
            {
                break;
            }
            yield return null;
        }
        Destroy(gameObject);
    }

    void Die()
    {
        Destroy(gameObject);
    }
}
