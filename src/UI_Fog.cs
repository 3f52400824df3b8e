/*
 * Plays the fog overlay. On each enable it zooms the overlay in from triple scale and places the
 * fog pieces on the four edges. The pieces are pushed outward when the player owns the first
 * sailor listed for avoiding environments at level 1 or higher. Awake records each piece's
 * starting anchored position so every enable offsets from the same base, and Off fades the overlay
 * out and then deactivates it.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;


public class UI_Fog : MonoBehaviour
{
    [SerializeField] private CanvasGroup myCanvas;
    [SerializeField] private RectTransform[] leftFogs;
    [SerializeField] private RectTransform[] rightFogs;
    [SerializeField] private RectTransform[] topFogs;
    [SerializeField] private RectTransform[] bottomFogs;

    Vector3[] leftFogsStartPos;
    Vector3[] rightFogsStartPos;
    Vector3[] topFogsStartPos;
    Vector3[] bottomFogsStartPos;

    private void Awake()
    {
        leftFogsStartPos = new Vector3[leftFogs.Length];
        for (int i = 0; i < leftFogs.Length; i++)
        {
            leftFogsStartPos[i] = leftFogs[i].anchoredPosition;
        }

        rightFogsStartPos = new Vector3[rightFogs.Length];
        for (int i = 0; i < rightFogs.Length; i++)
        {
            rightFogsStartPos[i] = rightFogs[i].anchoredPosition;
        }

        topFogsStartPos = new Vector3[topFogs.Length];
        for (int i = 0; i < topFogs.Length; i++)
        {
            topFogsStartPos[i] = topFogs[i].anchoredPosition;
        }

        bottomFogsStartPos = new Vector3[bottomFogs.Length];
        for (int i = 0; i < bottomFogs.Length; i++)
        {
            bottomFogsStartPos[i] = bottomFogs[i].anchoredPosition;
        }


    }

    private void OnEnable()
    {
        myCanvas.alpha = 1.0f;
        // Kills any scale tween left from an earlier enable, and restores the alpha that Off faded
        // to zero.
        transform.DOKill();
        transform.localScale = Vector3.one * 3.0f;
        transform.DOScale(1.0f, 0.7f);

        List<ESailor> skills = SailorDataManager.Instance.skill_avoidEnvironment;
        bool isFogAvoided = false;
        // Only the first entry of skill_avoidEnvironment is checked; an empty list leaves the fog
        // at its start positions.
        if (skills.Count > 0)
        {
            MySailorInventory nowSkill = MyInventoryDataManager.Instance.GetMySailorData(skills[0]);
            if (nowSkill.isHave && nowSkill.level >= 1)
            {
                isFogAvoided = true;
            }
        }

        for (int i = 0; i < leftFogs.Length; i++)
        {
            // Each piece moves 267 units outward along its own axis, which widens the clear area.
            // Starting from the stored positions keeps these offsets from adding up across
            // enables.
            leftFogs[i].anchoredPosition = leftFogsStartPos[i] + (isFogAvoided ? new Vector3(-267, 0, 0): Vector3.zero);
        }

        for (int i = 0; i < rightFogs.Length; i++)
        {
            rightFogs[i].anchoredPosition = rightFogsStartPos[i] + (isFogAvoided ? new Vector3(267, 0, 0): Vector3.zero);
        }

        for (int i = 0; i < topFogs.Length; i++)
        {
            topFogs[i].anchoredPosition = topFogsStartPos[i] + (isFogAvoided ? new Vector3(0, 267, 0): Vector3.zero);
        }

        for (int i = 0; i < bottomFogs.Length; i++)
        {
            bottomFogs[i].anchoredPosition = bottomFogsStartPos[i] + (isFogAvoided ? new Vector3(0, -267, 0): Vector3.zero);
        }

    }

    public void Off()
    {
        myCanvas.DOFade(0.0f, 0.6f).OnComplete(() =>
        {
            gameObject.SetActive(false);
        });
    }

}
