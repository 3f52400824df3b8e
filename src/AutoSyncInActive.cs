/*
 * Deactivates its GameObject once the Animator on the same object reaches normalizedTime 1 on
 * layer 0; deactivation stops the coroutine, and each later enable starts a fresh wait.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AutoSyncInActive : MonoBehaviour
{
    Animator anim;

    private void Awake()
    {
        anim = GetComponent<Animator>();
    }

    private void OnEnable()
    {
        StartCoroutine(InactiveAfterAnimation());
    }

    IEnumerator InactiveAfterAnimation()
    {
        yield return null;


        while (true)
        {
            if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
            {
                break;
            }

            yield return null;
        }

        gameObject.SetActive(false);
    }
}
