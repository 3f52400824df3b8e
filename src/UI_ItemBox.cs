/*
 * Drives a reward-box opening screen. SetBox picks the tier's sprites and background particle.
 * SetItemList stores the rewards and a callback, then plays the Open animator state. Generate runs
 * a coroutine that launches one flying object per reward and then invokes the callback. Skip jumps
 * the animation to its end, destroys objects still in flight and stops that coroutine. Tweens and
 * waits use unscaled time, so the sequence still runs while Time.timeScale is zero.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using System.Collections;

public class UI_ItemBox : MonoBehaviour
{
    [SerializeField]
    Image boxCloseImage = default;
    [SerializeField]
    Image boxOpenImage = default;
    [SerializeField]
    Image backLightImage = default;
    [SerializeField]
    Image lightImage = default;
    [SerializeField]
    Transform generatePivotTrans = default;
    [SerializeField]
    GameObject blackObjectSrc = default;
    [SerializeField]
    ParticleSystem freeBoxExplosionParticle = default;

    [Header("sprites")]
    [SerializeField]
    Sprite bronze_box_close = default;
    [SerializeField]
    Sprite bronze_box_open = default;
    [SerializeField]
    Sprite silver_box_close = default;
    [SerializeField]
    Sprite silver_box_open = default;
    [SerializeField]
    Sprite gold_box_close = default;
    [SerializeField]
    Sprite gold_box_open = default;
    [SerializeField]
    Sprite black_box_close = default;
    [SerializeField]
    Sprite black_box_open = default;
    [SerializeField]
    Sprite black_backlight = default;
    [SerializeField]
    Sprite black_light = default;
    [SerializeField]
    Sprite other_backlight = default;
    [SerializeField]
    Sprite other_light = default;

    /// <summary>
    /// Filled by Boooom from the child components found on each call, not from the Inspector.
    /// </summary>
    ParticleUnscaledTime[] particles = default;
    [SerializeField]
    ParticleUnscaledTime bronzeParticle = default;
    [SerializeField]
    ParticleUnscaledTime silverParticle = default;
    [SerializeField]
    ParticleUnscaledTime goldParticle = default;
    [SerializeField]
    ParticleUnscaledTime blackParticle = default;
    /// <summary>
    /// Chosen by SetBox; it stays null for box types outside the four tiers, which makes
    /// BackgroundParticleStart do nothing.
    /// </summary>
    ParticleUnscaledTime selectedParticle = default;

    [SerializeField]
    ParticleUnscaledTime freeRewardBoxParticle = default;

    Animator anim = default;
    /// <summary>
    /// Objects spawned by GenerateCoroutine that are still animating, kept so Skip can destroy them
    /// early; cleared at the end of the coroutine.
    /// </summary>
    List<GameObject> reserveDeleteList = new List<GameObject>();
    List<ItemSlotValue> itemList = default;
    UnityAction generateAction = default;

    private void Awake()
    {
        anim = GetComponent<Animator>();
    }

    public void SetBox(ERewardBox type)
    {
        // Any other box type keeps the previous box sprites but clears the particle.
        switch (type)
        {
            case ERewardBox.BRONZE:
                boxCloseImage.sprite = bronze_box_close;
                boxOpenImage.sprite = bronze_box_open;
                selectedParticle = bronzeParticle;
                break;

            case ERewardBox.SILVER:
                boxCloseImage.sprite = silver_box_close;
                boxOpenImage.sprite = silver_box_open;
                selectedParticle = silverParticle;
                break;

            case ERewardBox.GOLD:
                boxCloseImage.sprite = gold_box_close;
                boxOpenImage.sprite = gold_box_open;
                selectedParticle = goldParticle;
                break;

            case ERewardBox.BLACK:
                boxCloseImage.sprite = black_box_close;
                boxOpenImage.sprite = black_box_open;
                selectedParticle = blackParticle;
                break;

            default:
                selectedParticle = null;
                break;
        }

        // A separate switch because the light sprites are shared: bronze, silver and gold use one
        // pair, black its own, and other types leave both unchanged.
        switch (type)
        {
            case ERewardBox.BRONZE:
            case ERewardBox.SILVER:
            case ERewardBox.GOLD:
                backLightImage.sprite = other_backlight;
                lightImage.sprite = other_light;
                break;

            case ERewardBox.BLACK:
                backLightImage.sprite = black_backlight;
                lightImage.sprite = black_light;
                break;
        }
    }

    public void SetItemList(List<ItemSlotValue> itemList, UnityAction generateAction)
    {
        this.itemList = itemList;

        // Starts the opening on layer 0; itemList must be set before Generate runs, since the
        // coroutine reads its Count.
        anim.Play("Open", 0);

        this.generateAction = generateAction;
    }

    public void Boooom()
    {
        // Looked up again on every call, so children added after Awake are included; by default
        // only active components are returned.
        particles = GetComponentsInChildren<ParticleUnscaledTime>();
        foreach(ParticleUnscaledTime item in particles)
        {
            item.Play();
        }
    }

    public void Skip()
    {
        // Normalized time 1 jumps straight to the end of the Open state.
        anim.Play("Open", 0, 1);

        foreach(GameObject item in reserveDeleteList)
        {
            Destroy(item);
        }

        // Stopping by name works only because Generate starts the coroutine with the same string
        // name.
        StopCoroutine("GenerateCoroutine");
    }

    public void Generate()
    {
        StartCoroutine("GenerateCoroutine");
    }

    IEnumerator GenerateCoroutine()
    {
        // Needs a UI_ItemBoxPopup on this object or a parent; free boxes skip the flying objects
        // and invoke the callback at once.
        bool isFreeBox = GetComponentInParent<UI_ItemBoxPopup>().isFree;

        int number = itemList.Count;
        // Spreads all launches over 0.4 s: 4 items give 0.1 s between launches. With an empty list
        // the loop never runs, so the division by zero is never waited on.
        float intervalTime = 0.4f / number;

        if (isFreeBox == false)
        {
            for (int i = 0; i < number; i++)
            {
                GameObject obj = Instantiate(blackObjectSrc, generatePivotTrans);

                RectTransform rect = obj.GetComponent<RectTransform>();
                rect.localScale = Vector3.one * 0.6f;
                // Start x is random between -80 and 70 at y -65; only y changes on the way up, to
                // 1500.
                rect.anchoredPosition = new Vector2(UnityEngine.Random.Range(-80f, 70f), -65f);

                Vector2 endPos = rect.anchoredPosition;
                endPos.y = 1500;

                float time = 0.4f;
                // SetUpdate(true) runs the tweens on unscaled time. Scaling starts 0.07 s late and
                // lasts 0.38 s, so it ends at 0.45 s, just after the 0.4 s move.
                rect.DOAnchorPos(endPos, time, false)
                    .SetUpdate(true)
                    .SetEase(Ease.InCubic);
                rect.DOScale(1.7f, time - 0.02f)
                    .SetUpdate(true)
                    .SetEase(Ease.InCubic)
                    .SetDelay(0.07f);

                reserveDeleteList.Add(obj);

                yield return new WaitForSecondsRealtime(intervalTime);
            }

            // Gives the last object time to finish its flight before every spawned object is
            // destroyed.
            yield return new WaitForSecondsRealtime(1.1f);

            foreach (GameObject item in reserveDeleteList)
            {
                Destroy(item);
            }
        }

        if (generateAction != null)
        {
            generateAction();
        }

        // Cleared only after the callback, so a Skip during the waits still finds the spawned
        // objects.
        reserveDeleteList.Clear();
    }

    public void SoundFreeBoxShake()
    {
        AudioManager.Instance.PlaySFX("ui_freebox_shake");
    }

    public void SoundFreeBoxOpen()
    {
        AudioManager.Instance.PlaySFX("ui_freebox_explo");
    }

    public void SoundRewardBoxShake()
    {
        AudioManager.Instance.PlaySFX("chestboxOpen_0");
    }

    public void SoundRewardBoxOpen()
    {
        AudioManager.Instance.PlaySFX("chestboxOpen_1");
    }

    public void BackgroundParticleStart()
    {
        if(selectedParticle != null)
        {
            selectedParticle.Play();
        }
    }

    public void FreeRewardBackgroundLightStart()
    {
        freeRewardBoxParticle.Play();
    }
}
