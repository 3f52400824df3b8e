/*
 * Drives a reward chest drawer whose button toggles between Open and Close. Each of these fades a
 * CanvasGroup, animates the grid's horizontal spacing with a coroutine and swaps the button's own
 * listener. Awake fills the slots from saved reward box data and shows or locks the third slot.
 * LateUpdate checks cooldowns every frame to light the outline and sign when a box is ready. Alarm
 * shakes the chest in red, IsHaveEmptySlot finds a free slot, and opening hides the heal offer
 * while the player is hurt, with closing showing it again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UI_ChestPanel : MonoBehaviour
{
    [SerializeField] CanvasGroup canvasGroup;
    [SerializeField] GridLayoutGroup grid;
    [SerializeField] Button myBtn;
    [SerializeField] AnimationCurve animCurve;

    [SerializeField] List<UI_ItemRewardBox> itemRewardBox;
    [SerializeField] UI_ItemRewardBox freeBox;
    [SerializeField] GameObject lockSlotObj;

    [SerializeField] RectTransform chestTrans;
    [SerializeField] Image[] chestImages;
    [SerializeField] Image outLineImage;

    [SerializeField] Image iconImage;
    [SerializeField] Sprite boxSprite;
    [SerializeField] Sprite triArrowSprite;

    [SerializeField] GameObject signObj;

    [SerializeField] GameObject fullTextObj;

    public bool IsOpen { get; private set; }

    private void Awake()
    {
        myBtn.onClick.RemoveAllListeners();
        myBtn.onClick.AddListener(Open);

        // Slot i mirrors saved status i, so itemRewardBox needs at least as many entries as
        // rewardBoxStatus; null entries leave their slot untouched.
        for (int i = 0; i < PlayerInfo.Instance.myData.rewardBoxStatus.Length; i++)
        {
            if (PlayerInfo.Instance.myData.rewardBoxStatus[i] != null)
            {
                itemRewardBox[i].SetData(PlayerInfo.Instance.myData.rewardBoxStatus[i]);
            }
        }

        CheckHaveThridBox();
    }

    public void CheckOverCoolTime()
    {
        bool isComplete = false;
        // A slot counts only if it holds a box other than NONE; the first one whose cooldown has
        // run out ends the search.
        foreach (var slot in itemRewardBox)
        {
            if (slot.myData != null
                && slot.myData.boxType != ERewardBox.NONE)
            {
                var leftTime = CoolTimeManager.GetLeftCoolTime(slot.MyCoolTimeKey);
                if (leftTime.TotalSeconds <= 0)
                {
                    isComplete = true;
                    break;
                }
            }
        }

        // The free box counts whenever its cooldown is over, with no box-type check.
        if (freeBox != null)
        {
            var leftTime = CoolTimeManager.GetLeftCoolTime(freeBox.MyCoolTimeKey);
            if (leftTime.TotalSeconds <= 0)
            {
                isComplete = true;
            }
        }

        if (isComplete)
        {
            outLineImage.color = myColor.GetColor(255, 0, 66, 255);

            // Checking activeSelf first plays the sound only on the frame the sign turns on, not
            // on every frame this runs.
            if (!signObj.activeSelf)
            {
                AudioManager.Instance.PlaySFX("ui_complete_rewardbox");
                signObj.SetActive(true);
            }
        }
        else
        {
            outLineImage.color = Color.white;
            if (signObj.activeSelf)
            {
                signObj.SetActive(false);
            }
        }
    }

    public void CheckHaveThridBox()
    {
        if (PlayerInfo.Instance.myData.isHaveThirdRewardBoxSlot)
        {
            lockSlotObj.SetActive(false);
            // Index 2 is the third slot, so the list needs at least three entries.
            itemRewardBox[2].gameObject.SetActive(true);
        }
        else
        {
            lockSlotObj.SetActive(true);
            itemRewardBox[2].gameObject.SetActive(false);
        }
    }

    public void Open()
    {
        IsOpen = true;

        canvasGroup.gameObject.SetActive(true);
        canvasGroup.alpha = 0;
        canvasGroup.DOKill();
        canvasGroup.DOFade(1, 0.3f);

        iconImage.sprite = triArrowSprite;
        iconImage.rectTransform.anchoredPosition = new Vector2(-8f, 0);

        // The coroutines are started by name so the same string can stop them; stopping the other
        // one keeps two spacing animations from fighting over grid.spacing.
        StopCoroutine("SpacingClose");
        StartCoroutine("SpacingOpen");

        // After the swap, the same button closes the panel on its next click.
        myBtn.onClick.RemoveAllListeners();
        myBtn.onClick.AddListener(Close);

        if (GameManager.Instance != null
            && GameManager.Instance.playerShip.myHealth.HpRatio < 1f)
        {
            UI_Manager.Instance.ui_mainGame.healSpeech.Inactive();
        }

        if (fullTextObj.activeSelf)
        {
            fullTextObj.SetActive(false);
        }
    }

    IEnumerator SpacingOpen()
    {
        float totalTime = 0;
        float duration = 0.3f;

        float startX = -156f;
        float endX = 16.5f;

        while (true)
        {
            totalTime += Time.deltaTime;
            // Elapsed time over 0.3 s feeds the curve, and spacing.x moves from -156 toward 16.5.
            // The loop ends on the first frame the curve's output exceeds 1, and because
            // Mathf.Lerp clamps, that frame writes exactly 16.5.
            float ratio = totalTime / duration;

            ratio = animCurve.Evaluate(ratio);
            float x = Mathf.Lerp(startX, endX, ratio);

            Vector2 spacing = grid.spacing;
            spacing.x = x;
            grid.spacing = spacing;

            if (ratio > 1f)
            {
                break;
            }

            yield return null;
        }
    }

    public void Alarm()
    {
        AudioManager.Instance.PlaySFX("error");

        foreach (var img in chestImages)
        {
            img.color = new Color(1, 0, 0);
        }

        float durationTime = 0.05f;

        // The full text shows only while the panel is closed.
        if (!IsOpen)
        {
            fullTextObj.SetActive(true);
        }

        chestTrans.DOKill();
        // Six 0.05 s moves run in series to x = 15, -6, 15, -6, 15 and 0, a 0.3 s shake that ends
        // back at 0 before the colours reset and the full text hides.
        chestTrans.DOAnchorPosX(15f, durationTime)
            .OnComplete(() => chestTrans.DOAnchorPosX(-6f, durationTime)
            .OnComplete(() => chestTrans.DOAnchorPosX(15f, durationTime)
            .OnComplete(() => chestTrans.DOAnchorPosX(-6f, durationTime)
            .OnComplete(() => chestTrans.DOAnchorPosX(15f, durationTime)
            .OnComplete(() => chestTrans.DOAnchorPosX(0, durationTime)
            .OnComplete(() =>
            {
                if (fullTextObj.activeSelf)
                {
                    fullTextObj.SetActive(false);
                }
                foreach (var img in chestImages)
                {
                    img.color = Color.white;
                }
            }))))));
    }

    public void Close()
    {
        IsOpen = false;

        canvasGroup.DOKill();
        canvasGroup.DOFade(0, 0.3f).OnComplete(() => canvasGroup.gameObject.SetActive(false));

        StopCoroutine("SpacingOpen");
        // Mirrors Open: stops the opening spacing animation and starts the reverse one.
        StartCoroutine("SpacingClose");

        myBtn.onClick.RemoveAllListeners();
        myBtn.onClick.AddListener(Open);

        iconImage.sprite = boxSprite;
        iconImage.rectTransform.anchoredPosition = Vector2.zero;

        // Reshows the heal offer that Open hid, under the same health condition.
        if (GameManager.Instance != null
            && GameManager.Instance.playerShip.myHealth.HpRatio < 1f)
        {
            UI_Manager.Instance.ui_mainGame.healSpeech.gameObject.SetActive(true);
        }
    }

    IEnumerator SpacingClose()
    {
        float totalTime = 0;
        float duration = 0.3f;

        float startX = 16.5f;
        float endX = -156f;

        while (true)
        {
            // Uses the same timing as SpacingOpen with the ends swapped, so the final frame writes
            // -156.
            totalTime += Time.deltaTime;
            float ratio = totalTime / duration;

            ratio = animCurve.Evaluate(ratio);
            float x = Mathf.Lerp(startX, endX, ratio);

            Vector2 spacing = grid.spacing;
            spacing.x = x;
            grid.spacing = spacing;

            if (ratio > 1f)
            {
                break;
            }

            yield return null;
        }
    }

    public bool IsHaveEmptySlot(ref UI_ItemRewardBox emptyItemRewardBox)
    {
        bool result = false;

        // Only two slots are searched unless the third is unlocked.
        int slotNum = 2;
        if (PlayerInfo.Instance.myData.isHaveThirdRewardBoxSlot)
        {
            slotNum = 3;
        }

        for (int i = 0; i < slotNum; i++)
        {
            if (itemRewardBox[i].myData == null)
            {
                // Returns the first slot with no data through the ref; when none is empty, the ref
                // keeps whatever the caller passed in.
                emptyItemRewardBox = itemRewardBox[i];
                result = true;
                break;
            }
        }

        return result;
    }

    void LateUpdate()
    {
        // Runs after each frame's updates, so the outline and sign follow the cooldowns
        // continuously.
        CheckOverCoolTime();
    }
}
