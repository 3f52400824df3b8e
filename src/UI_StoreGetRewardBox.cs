/*
 * Same badge pattern as the card badge, but for storeGetRewardBoxList. It shows the first waiting
 * reward box with a gold or black icon and the list size, animates growth while visible, and hides
 * when the list is empty. Open hands the first box to the item box popup, removes it from the
 * list, saves, and shows the next box.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_StoreGetRewardBox : MonoBehaviour
{
    [SerializeField]
    private Image boxIcon;
    [SerializeField]
    private Text boxCountText;

    [SerializeField]
    private Sprite goldBoxSprite;
    [SerializeField]
    private Sprite blackBoxSprite;

    private RewardBoxStatus myData;
    private int prevHaveCount;
    private Coroutine increaseCoroutine;

    void OnEnable()
    {
        // Recording the size before Refresh keeps the act of enabling from triggering a count-up.
        prevHaveCount = PlayerInfo.Instance.myData.storeGetRewardBoxList.Count;
        Refresh();
    }

    public void Refresh()
    {
        if (PlayerInfo.Instance.myData.storeGetRewardBoxList.Count > 0)
        {
            if (!this.gameObject.activeSelf)
                this.gameObject.SetActive(true);

            this.SetData(PlayerInfo.Instance.myData.storeGetRewardBoxList[0]);

        }
        else
        {
            this.gameObject.SetActive(false);
        }
        // Only growth while active animates; a shrink just updates prevHaveCount below.
        if (prevHaveCount != PlayerInfo.Instance.myData.storeGetRewardBoxList.Count)
        {
            if (prevHaveCount < PlayerInfo.Instance.myData.storeGetRewardBoxList.Count)
            {
                if (gameObject.activeSelf == true)
                {
                    if (increaseCoroutine != null)
                    {
                        StopCoroutine(increaseCoroutine);
                        increaseCoroutine = null;
                    }

                    increaseCoroutine = StartCoroutine(IncreaseCount(prevHaveCount, PlayerInfo.Instance.myData.storeGetRewardBoxList.Count));
                }
            }
        }

        prevHaveCount = PlayerInfo.Instance.myData.storeGetRewardBoxList.Count;
    }

    /// <summary>
    /// Counts from start to end over 0.9 seconds, truncating the lerped value. From 1 to 4 the text
    /// passes 2 and 3, then ends on 4 once elapsed time reaches the duration.
    /// </summary>
    IEnumerator IncreaseCount(int start, int end)
    {
        float totalTime = 0.0f;
        float duration = 0.9f;

        int prev = start;
        while (true)
        {
            totalTime = totalTime + Time.deltaTime;

            float percentage = totalTime / duration;
            int value = (int)Mathf.Lerp(start, end, percentage);

            if (value != prev)
            {
                Debug.Log("사운드너코~");
                boxCountText.text = "" + value;
                prev = value;
            }

            if (percentage >= 1.0f)
                break;

            yield return null;
        }
        increaseCoroutine = null;
    }

    private void SetData(RewardBoxStatus boxStatus)
    {
        myData = boxStatus;

        // Any box type other than GOLD or BLACK leaves the icon's sprite as it was.
        switch (myData.boxType)
        {
            case ERewardBox.GOLD:
                boxIcon.sprite = goldBoxSprite;
                break;
            case ERewardBox.BLACK:
                boxIcon.sprite = blackBoxSprite;
                break;
            default:
                break;
        }

        if (PlayerInfo.Instance.myData.storeGetRewardBoxList.Count == 0)
            boxCountText.text = "!";
        else
            boxCountText.text = "" + PlayerInfo.Instance.myData.storeGetRewardBoxList.Count;

        // Showing a box cancels any count-up so the count set above stays.
        if (increaseCoroutine != null)
        {
            StopCoroutine(increaseCoroutine);
            increaseCoroutine = null;
        }
    }

    public void Open()
    {
        // The popup is activated before it is filled. It is told this is not a free box, given the
        // box status, and opened with the box type.
        UI_Manager.Instance.ui_itemBoxPopup.gameObject.SetActive(true);
        UI_Manager.Instance.ui_itemBoxPopup.SetIsFreeBox(false);
        UI_Manager.Instance.ui_itemBoxPopup.SetItem(myData);
        UI_Manager.Instance.ui_itemBoxPopup.Open(myData.boxType);

        // Removal comes after the popup has the box data. prevHaveCount follows the shorter list
        // so the next Refresh sees no change.
        PlayerInfo.Instance.myData.storeGetRewardBoxList.RemoveAt(0);
        prevHaveCount = PlayerInfo.Instance.myData.storeGetRewardBoxList.Count;
        PlayerInfo.Instance.SaveData();

        if (PlayerInfo.Instance.myData.storeGetRewardBoxList.Count > 0)
        {
            this.SetData(PlayerInfo.Instance.myData.storeGetRewardBoxList[0]);
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }
}
