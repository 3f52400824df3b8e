/*
 * Displays one reward in the box popup. A slot holds either a currency icon with an amount, or a
 * crew card with a count and grade colour. A slot can be revealed by a white wipe and fade, scaled
 * up at once for free boxes, or skipped straight to its content.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class UI_ItemSlot : MonoBehaviour
{
    /// <summary>
    /// These colour defaults apply only until the inspector stores its own values.
    /// </summary>
    [SerializeField] private Color sRankColor = myColor.GetColor(42, 0, 101, 255);
    [SerializeField] private Color aRankColor = myColor.GetColor(255, 197, 0, 255);
    [SerializeField] private Color bRankColor = myColor.GetColor(154, 154, 154, 255);
    [SerializeField] private Color cRankColor = myColor.GetColor(195, 121, 62, 255);
    /// <summary>
    /// This is set only by the crew SetData overload when gradeBG is unassigned. The popup's Get
    /// treats a null value as a money slot.
    /// </summary>
    public MySailorInventory crewData { get; private set; }
    [Header("money")]
    [SerializeField] private Image iconImage;
    [SerializeField] private Text amountText;

    [Header("crew")]
    [SerializeField] private UI_CrewSlot crewSlot;
    [SerializeField] private Text getCountText;
    [Header("crew")]
    [SerializeField] private Image gradeBG;

    [Header("etc")]
    [SerializeField] private GameObject contentObj;
    [SerializeField] private Image whiteImage;
    [SerializeField] private RectTransform white2Rect;
    public CanvasGroup canvas;

    /// <summary>
    /// Each enable resets the white cover to opaque and hides the content, ready for a new reveal.
    /// </summary>
    private void OnEnable()
    {
        whiteImage.color = Color.white;
        contentObj.SetActive(false);
    }

    /// <summary>
    /// money
    /// </summary>
    public void SetData(EMonenyType moneyType, long amount)
    {
        iconImage.sprite = UI_Manager.Instance.GetMoneyIcon(moneyType);
        amountText.text = Numbering.Convert(amount);
    }

    public void SetData(ERewardBox box, int amount, int level)
    {
        iconImage.sprite = UI_Manager.Instance.ui_mainGame.BoxSprite(box);
            amountText.text = string.Format("Lv.{0}\nx{1}", level, amount);
    }

    public void SetData(MySailorInventory sailorData, int getCount)
    {
        // When gradeBG is assigned, only the grade colour is set and the method returns early. In
        // that case crewData, crewSlot and the count text are left untouched.
        if(gradeBG != null)
        {
            switch (sailorData.baseData.grade)
            {
                case EGrade.cClass:
                    gradeBG.color = cRankColor;
                    break;
                case EGrade.bClass:
                    gradeBG.color = bRankColor;
                    break;
                case EGrade.aClass:
                    gradeBG.color = aRankColor;
                    break;
                case EGrade.sClass:
                    gradeBG.color = sRankColor;
                    break;
            }
            return;
        }
        crewData = sailorData;
        crewSlot.SetData(crewData, null);
        getCountText.text = "x" + getCount.ToString();
    }

    public void SetCountMessage(string str)
    {
        getCountText.text = str;
    }

    /// <summary>
    /// Skips the white cover and pops the content in from 0.4 scale, on unscaled time.
    /// </summary>
    public void FreeBoxOpen()
    {
        white2Rect.gameObject.SetActive(false);
        whiteImage.gameObject.SetActive(false);
        contentObj.SetActive(true);
        transform.localScale = Vector3.one * 0.4f;
        transform.DOScale(1, 0.3f).SetUpdate(true);
    }

    public void Open()
    {
        white2Rect.gameObject.SetActive(true);

        // The second white rectangle slides to y = 0 over 0.3 seconds. The content is then shown,
        // and the white cover fades to transparent over 0.7 seconds after a 0.2-second delay.
        white2Rect.DOAnchorPosY(0, 0.3f, false).SetUpdate(true).OnComplete(() => {
            white2Rect.gameObject.SetActive(false);
            contentObj.SetActive(true);
            Color col = whiteImage.color;
            col.a = 0;
            whiteImage.DOColor(col, 0.7f).SetUpdate(true).SetDelay(0.2f).OnComplete(() => {
                whiteImage.gameObject.SetActive(false);
            });
        });
    }

    public void Skip()
    {
        // The tweens are killed before the covers are hidden, so a pending OnComplete cannot
        // reactivate anything later.
        white2Rect.DOKill();
        whiteImage.DOKill();
        whiteImage.gameObject.SetActive(false);
        white2Rect.gameObject.SetActive(false);
        contentObj.SetActive(true);
    }

    public void ShowCrewInfo()
    {
        UI_Manager.Instance.ui_mainGame.ui_crewInfoPopup.gameObject.SetActive(true);
        UI_Manager.Instance.ui_mainGame.ui_crewInfoPopup.SetData(crewData);
    }
}
