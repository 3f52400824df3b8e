/*
 * Drives the store's pending-card badge. It shows the first card waiting in storeCardList with its
 * grade icon and the list size, and hides itself when the list is empty. Refresh compares the size
 * with prevHaveCount and runs a short count-up only when cards were added while the badge is
 * visible. Open rolls a sailor for the shown card's grade, grants it (or a diamond fallback)
 * through the card popup, then removes that card, saves, and shows the next card.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_StoreGetCard : MonoBehaviour
{
    [SerializeField]
    private Image cardIcon;
    [SerializeField]
    private Text cardCountText;

    [SerializeField]
    private Sprite ScardSprite;
    [SerializeField]
    private Sprite AcardSprite;
    [SerializeField]
    private Sprite BcardSprite;
    [SerializeField]
    private Sprite CcardSprite;

    private EGrade selectGrade;

    /// <summary>
    /// The list size seen last. OnEnable, Refresh and Open all reset it, so only growth since the
    /// last look is animated.
    /// </summary>
    private int prevHaveCount;

    private Coroutine increaseCoroutine;


    void OnEnable()
    {
        if (cardIcon == null)
            cardIcon = GetComponentInChildren<Image>();

        if (cardCountText == null)
            cardCountText = GetComponentInChildren<Text>();

        // Taking the size before Refresh means enabling never animates; the badge just shows the
        // current count.
        prevHaveCount = PlayerInfo.Instance.myData.storeCardList.Count;
        Refresh();
    }

    public void Refresh()
    {
        if (PlayerInfo.Instance.myData.storeCardList.Count > 0)
        {
            // Activating from hidden runs OnEnable first, which resets prevHaveCount to the
            // current size, so a badge shown this way skips the count-up.
            if (!gameObject.activeSelf)
                gameObject.SetActive(true);

            SetData(PlayerInfo.Instance.myData.storeCardList[0]);

        }
        else
        {
            gameObject.SetActive(false);
        }

        if (prevHaveCount != PlayerInfo.Instance.myData.storeCardList.Count)
        {
            if (prevHaveCount < PlayerInfo.Instance.myData.storeCardList.Count)
            {
                if (gameObject.activeSelf == true)
                {
                    if (increaseCoroutine != null)
                    {
                        StopCoroutine(increaseCoroutine);
                        increaseCoroutine = null;
                    }

                    // Animates from the old size to the new one. Any earlier count-up is stopped
                    // first so two never write the text at once.
                    increaseCoroutine = StartCoroutine(IncreaseCount(prevHaveCount, PlayerInfo.Instance.myData.storeCardList.Count));
                }
            }
        }

        prevHaveCount = PlayerInfo.Instance.myData.storeCardList.Count;
    }

    /// <summary>
    /// Over 0.9 seconds, Lerp maps elapsed time to a count truncated to int, and the text changes
    /// only when that integer changes. From 2 to 5, halfway gives 3.5, shown as 3. Lerp clamps, so
    /// the last frame shows end exactly.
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
                cardCountText.text = "" + value;
                prev = value;
            }

            if (percentage >= 1.0f)
                break;

            yield return null;
        }
        increaseCoroutine = null;
    }

    private void SetData(EGrade grade)
    {
        selectGrade = grade;

        switch (selectGrade)
        {
            case EGrade.sClass:
                cardIcon.sprite = ScardSprite;
                break;
            case EGrade.aClass:
                cardIcon.sprite = AcardSprite;
                break;
            case EGrade.bClass:
                cardIcon.sprite = BcardSprite;
                break;
            case EGrade.cClass:
                cardIcon.sprite = CcardSprite;
                break;
        }

        if (PlayerInfo.Instance.myData.storeCardList.Count == 0)
            cardCountText.text = "!";
        else
            cardCountText.text = "" + PlayerInfo.Instance.myData.storeCardList.Count;

        // Showing new data cancels a running count-up so it cannot overwrite the count just
        // written.
        if (increaseCoroutine != null)
        {
            StopCoroutine(increaseCoroutine);
            increaseCoroutine = null;
        }
    }

    public void Open()
    {
        float pc = 0f;
        float pb = 0f;
        float pa = 0f;
        float pl = 0f;
        switch (selectGrade)
        {
            case EGrade.cClass:
                pc = 23f;
                pb = 10f;
                pa = 3f;
                pl = 0.5f;
                break;
            case EGrade.bClass:
                pc = 73f;
                pb = 20f;
                pa = 6f;
                pl = 1f;
                break;
            case EGrade.aClass:
                pc = 0f;
                pb = 86f;
                pa = 12f;
                pl = 2f;
                break;
            case EGrade.sClass:
                pc = 0f;
                pb = 0f;
                pa = 96f;
                pl = 4f;
                break;
        }

        int count = 0;
        int safeNum = 400;
        ESailor selectedSailor = ESailor.END;

        do
        {
            float r = UnityEngine.Random.Range(0.0f, 100.0f);
            List<ESailor> list;
            // The weights stack up. For cClass, r below 0.5 takes lRankList, up to 3.5 takes
            // sRankList, up to 13.5 takes aRankList, up to 36.5 takes bRankList, and the remaining
            // 63.5 percent takes cRankList.
            if (r < pl)
            {
                list = SailorDataManager.Instance.lRankList;
            }
            else if (r <= pl + pa)
            {
                list = SailorDataManager.Instance.sRankList;
            }
            else if (r <= pl + pa + pb)
            {
                list = SailorDataManager.Instance.aRankList;
            }
            else if (r <= pl + pa + pb + pc)
            {
                list = SailorDataManager.Instance.bRankList;
            }
            else
            {
                list = SailorDataManager.Instance.cRankList;
            }

            // An empty list leaves the candidate as ESailor.END, which is still passed to
            // IsCanGiveSailor.
            ESailor sailor = ESailor.END;
            if (list.Count > 0)
            {
                int index = UnityEngine.Random.Range(0, list.Count);
                sailor = list[index];
            }

            // Rolls repeat up to 400 times until IsCanGiveSailor accepts one; if none is accepted,
            // selectedSailor stays END.
            if (SailorDataManager.Instance.IsCanGiveSailor(sailor))
            {
                selectedSailor = sailor;
                break;
            }

            count++;
            if (count >= safeNum)
                Debug.Log("1");
        } while (count < safeNum);

        UI_Manager.Instance.cardOpenPopup.gameObject.SetActive(true);
        UI_Manager.Instance.cardOpenPopup.SetGrade(selectGrade);

        // With no accepted sailor, the player gets 5 diamonds instead, shown in the same popup.
        if (selectedSailor != ESailor.END)
        {
            UI_Manager.Instance.cardOpenPopup.isCrew = true;
            MyInventoryDataManager.Instance.AddSailor(selectedSailor, 1);
            UI_Manager.Instance.cardOpenPopup.SetCardData(MyInventoryDataManager.Instance.GetMySailorData(selectedSailor));
        }
        else
        {
            UI_Manager.Instance.cardOpenPopup.isCrew = false;
            PlayerInfo.Instance.AddMoney(EMonenyType.diamond, 5, true);
            UI_Manager.Instance.cardOpenPopup.SetMoneyType(EMonenyType.diamond, 5);
        }

        // The card is removed only after the reward is granted. prevHaveCount follows the shrink
        // so a later Refresh does not treat it as a change.
        PlayerInfo.Instance.myData.storeCardList.RemoveAt(0);
        prevHaveCount = PlayerInfo.Instance.myData.storeCardList.Count;
        PlayerInfo.Instance.SaveData();

        if (PlayerInfo.Instance.myData.storeCardList.Count > 0)
        {
            SetData(PlayerInfo.Instance.myData.storeCardList[0]);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
