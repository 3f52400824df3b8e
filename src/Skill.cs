/*
 * Base behaviour for a skill button whose active and cooldown phases are read back from one
 * CoolTimeManager entry that covers duration plus cooldown. A click runs the subclass callbacks,
 * records that entry, shows the duration display and schedules SkillOver. SkillOver runs the end
 * callbacks and starts the cooldown display, which deletes the entry when it reaches zero. Check
 * runs on every enable and reads the entry to decide which phase to redraw, or shows the idle or
 * locked state when no entry exists. Subclasses supply the key in Awake and register their
 * callbacks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public abstract class Skill : MonoBehaviour
{
    public bool IsSkillLive { get; private set; }

    protected delegate void SkillActionDelegate();
    protected SkillActionDelegate actionDelegate;
    protected SkillActionDelegate skillOverDelegate;

    [SerializeField]
    private Image myImage;
    [SerializeField]
    private Image myIcon;
    [SerializeField]
    private Image myOutlineImage;

    // 스킬 매우 활성화? 표시 이미지
    [SerializeField]
    private Image myTriIcon;
    [SerializeField]
    private Image myTriOutlineImage;

    [SerializeField]
    private Button myButton;

    [SerializeField]
    private GameObject lockObj;
    [SerializeField]
    private GameObject coolTimeObj;
    [SerializeField]
    private GameObject skillLiveObj;
    // 스킬 매우 활성화?
    [SerializeField]
    private GameObject skillLiveTriObj;

    [SerializeField]
    private Image coolTimeFillImage;
    [SerializeField]
    private Text coolTimeText;

    [SerializeField]
    private Image durationImage;
    [SerializeField]
    private Text durationText;

    [SerializeField]
    private Image canSkillActiveImage;

    [SerializeField]
    private UI_SkillStatus skillStatus;

    /// <summary>
    /// Editor context-menu helper that fills the serialized references by child object names;
    /// whiteAlphaList gets the four icon and outline images that the cooldown display dims.
    /// </summary>
    [ContextMenu("Try GetComponent")]
    private void AutoInspector() 
    {
        myImage = GetComponent<Image>();
        myButton = GetComponent<Button>();

        myIcon = transform.Find("skill icon").GetComponent<Image>();
        myOutlineImage = transform.Find("outline").GetComponent<Image>();

        myTriIcon = transform.Find("triangle bg").Find("tri icon").GetComponent<Image>();
        myTriOutlineImage = transform.Find("triangle bg").Find("tri outline").GetComponent<Image>();
        skillLiveTriObj = transform.Find("triangle bg").Find("tri duration").gameObject;

        lockObj = transform.Find("LockObj").gameObject;
        coolTimeObj = transform.Find("CoolTime Fill").gameObject;
        skillLiveObj = transform.Find("Skill duration").gameObject;

        coolTimeFillImage = coolTimeObj.GetComponent<Image>();
        durationImage = skillLiveObj.GetComponent<Image>();

        coolTimeText = coolTimeObj.GetComponentInChildren<Text>();
        durationText = skillLiveObj.GetComponentInChildren<Text>();

        canSkillActiveImage = transform.Find("CanSkillActive").GetComponent<Image>();


        whiteAlphaList.Clear();
        whiteAlphaList.Add(myIcon);
        whiteAlphaList.Add(myOutlineImage);
        whiteAlphaList.Add(myTriIcon);
        whiteAlphaList.Add(myTriOutlineImage);

    }
    [SerializeField]
    private List<Image> whiteAlphaList = new List<Image>();

    /// <summary>
    /// These are defaults only; subclasses overwrite coolTime and durationTime inside their
    /// activation callback, which runs before either is read in Active.
    /// </summary>
    protected float coolTime = 300;
    protected float durationTime = 10;

    protected string myCoolTimeKey = "";

    protected virtual void Awake()
    {
        SetMyCoolTimeKey();
    }

    private void OnEnable()
    {
        Check();
    }

    public void Active() // my click event.
    {
        if (GameManager.Instance.IsInIsland)
        {
            return;
        }

        if (skillStatus.IsCanUse() == false)
        {
            return;
        }

        // Callbacks run first, so any coolTime or durationTime they set is used for the stored
        // entry and the SkillOver timer of this same activation.
        if (actionDelegate != null)
        {
            actionDelegate();
        }

        // The entry spans both phases: with coolTime 300 and durationTime 10 it expires 310 s from
        // now, and Check treats more than 300 s remaining as still active.
        CoolTimeManager.AddCooltimeSecondFromNow(myCoolTimeKey, (int)(coolTime + durationTime));

        skillLiveObj.SetActive(true);
        skillLiveTriObj.SetActive(true);
        myButton.enabled = false;

        // Started by name so that Check can stop it by name with StopCoroutine(string).
        StartCoroutine("SkillDuring");

        // Keeps a single pending SkillOver even if Active is reached again while one is already
        // scheduled.
        if (!IsInvoking("SkillOver"))
        {
            Invoke("SkillOver", durationTime);
        }

        skillStatus.Used();
    }

    public void SkillOver()
    {
        if (skillOverDelegate != null)
        {
            skillOverDelegate();
        }

        // A coroutine cannot start on an inactive object; in that case Check starts the cooldown
        // display when the object is enabled again.
        if (gameObject.activeSelf)
        {
            StartCoroutine("SkillCoolTime");
        }
    }

    public void Check() // caching.
    {
        if (CoolTimeManager.HaveKey(myCoolTimeKey)) 
        {
            // Remaining time above coolTime means the active phase is still running; restarting
            // SkillDuring avoids two copies updating the same display.
            if (CoolTimeManager.GetLeftCoolTime(myCoolTimeKey).TotalSeconds > coolTime)
            {
                StopCoroutine("SkillDuring");
                StartCoroutine("SkillDuring");
            }
            else
            {
                StartCoroutine("SkillCoolTime");
            }
        }
        else
        {
            coolTimeObj.SetActive(false);
            skillLiveObj.SetActive(false);
            skillLiveTriObj.SetActive(false);

            myIcon.rectTransform.localScale = Vector3.one;
            myIcon.rectTransform.anchoredPosition = Vector3.zero;

            // With no entry and the skill owned, this is the idle state, dimmed to half alpha when
            // skillStatus reports that the skill cannot be used.
            if (IsHaveSkill()) // 기본 상태
            {
                CheckCanSkillActiveObj();

                if (skillStatus.IsCanUse())
                {
                    GetComponent<CanvasGroup>().alpha = 1;
                }
                else 
                {
                    GetComponent<CanvasGroup>().alpha = 0.5f;
                }

                lockObj.SetActive(false);
                myButton.enabled = true;
            }
            else
            {
                lockObj.SetActive(true);
                myButton.enabled = false;
            }
        }
    }

    private void CheckCanSkillActiveObj()
    {
        // 스킬 사용 가능 표시.
        if (!canSkillActiveImage.gameObject.activeSelf)
        {
            canSkillActiveImage.gameObject.SetActive(true);

            canSkillActiveImage.color = Color.white;
            canSkillActiveImage.transform.localScale = Vector3.one * 1.08f;

            canSkillActiveImage.transform.DOScale(1, 0.5f).SetDelay(0.1f);
            canSkillActiveImage.DOColor(new Color(1, 1, 1, 0), 1f).SetDelay(0.2f).OnComplete(() =>
            {
                canSkillActiveImage.gameObject.SetActive(false);
            });
        }
    }

    private IEnumerator SkillDuring()
    {
        myIcon.rectTransform.localScale = Vector3.one * 0.8f;
        myIcon.rectTransform.anchoredPosition = new Vector2(0, 18);

        System.TimeSpan leftCoolTimeSpan = CoolTimeManager.GetLeftCoolTime(myCoolTimeKey);

        // Rebuilds the elapsed active time from the stored entry, so it is correct after a
        // re-enable: 306 s left with coolTime 300 and durationTime 10 gives 10 - 6 = 4 s already
        // elapsed.
        float totalTime = durationTime - ((float)leftCoolTimeSpan.TotalSeconds - coolTime);

        while (true)
        {
            totalTime += Time.deltaTime;

            float leftTimeCalc = durationTime - totalTime;
            // Shows minutes and seconds, e.g. 65.4 s left reads 1:05.
            durationText.text = string.Format("{0:0}:{1:00}", (int)(leftTimeCalc / 60), (int)(leftTimeCalc % 60));

            // The fill goes from 1 down to 0 over the active phase.
            durationImage.fillAmount = 1 - Mathf.Clamp01(totalTime / durationTime);

            if (totalTime >= durationTime)
            {
                break;
            }

            yield return null;
        }
    }

    private IEnumerator SkillCoolTime()
    {
        myIcon.rectTransform.localScale = Vector3.one * 0.8f;
        myIcon.rectTransform.anchoredPosition = new Vector2(0, 18);

        // #1. skill setting.
        coolTimeObj.SetActive(true);
        skillLiveObj.SetActive(false);
        skillLiveTriObj.SetActive(false);
        lockObj.SetActive(false);

        foreach(var whiteAlphaImage in whiteAlphaList)
        {
            whiteAlphaImage.color = new Color(1, 1, 1, 0.5f);
        }

        // #2. check coolTime.
        while (true) 
        {
            System.TimeSpan leftCoolTimeSpan = CoolTimeManager.GetLeftCoolTime(myCoolTimeKey);
            double leftCoolTimeSeconds = leftCoolTimeSpan.TotalSeconds;

            int min = (int)(leftCoolTimeSeconds / 60);
            int sec = (int)(leftCoolTimeSeconds % 60);
            coolTimeText.text = string.Format("{0:0}:{1:00}", min, sec);

            // The fill is remaining cooldown over coolTime, e.g. 150 of 300 s gives 0.5.
            coolTimeFillImage.fillAmount = (float)leftCoolTimeSeconds / coolTime;

            if (leftCoolTimeSpan.TotalSeconds <= 0)
            {
                break;
            }

            yield return null;
        }

        foreach (var whiteAlphaImage in whiteAlphaList)
        {
            whiteAlphaImage.color = Color.white;
        }

        // #3. skill setting.
        myIcon.rectTransform.localScale = Vector3.one;
        myIcon.rectTransform.anchoredPosition = Vector3.zero;
        myButton.enabled = true;

        coolTimeObj.SetActive(false);

        // Removing the entry lets the next Check take the idle branch instead of restarting the
        // cooldown display.
        CoolTimeManager.DeleteCoolTime(myCoolTimeKey);

        CheckCanSkillActiveObj();
    }

    protected void AddActiveCallBack(SkillActionDelegate ac)
    {
        actionDelegate += ac;
    }

    protected void RemoveActiveCallBack(SkillActionDelegate ac)
    {
        actionDelegate -= ac;
    }

    protected void AddSkillOverCallBack(SkillActionDelegate ac)
    {
        skillOverDelegate += ac;
    }

    protected void RemoveSkillOverCallBack(SkillActionDelegate ac)
    {
        skillOverDelegate -= ac;
    }

    protected abstract void SetMyCoolTimeKey();
    protected abstract bool IsHaveSkill();
}
