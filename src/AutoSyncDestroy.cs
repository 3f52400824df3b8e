/*
 * Destroys its GameObject once the first Animator found on it or its children reaches
 * normalizedTime 1 on layer 0, polling every frame after skipping the first frame that follows
 * enable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AutoSyncDestroy : MonoBehaviour
{
    Animator anim;

    private void Awake()
    {
        anim = GetComponentInChildren<Animator>();
    }

    private void OnEnable()
    {
        StartCoroutine(DestroyAfterAnimation());
    }

    IEnumerator DestroyAfterAnimation()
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
        
        Destroy(gameObject);
    }
}
