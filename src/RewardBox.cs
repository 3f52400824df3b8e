/*
 * A collectible reward box that counts down 181 seconds on its own UI, then shrinks and destroys
 * itself. OnEnable pops it in and applies its grade and level from the serialized myBoxData
 * through SetRewardBox. When a ship enters the trigger, the countdown stops. If the chest panel
 * has an empty slot, the box flies to the ship and is added to the panel. Otherwise RepeatCheck
 * retries every 2 seconds and alarms the panel. Leaving the trigger cancels the retry and restarts
 * the countdown from full.
 */
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[DisallowMultipleComponent]
public class RewardBox : MonoBehaviour
{
    public ERewardBox myType;
    public int level { get; private set; }

    // 상자에 따른 칼러 정보
    Color bronzeColor = myColor.GetColor(195, 121, 62, 255);
    Color silverColor = Color.white;
    Color goldColor = myColor.GetColor(255, 197, 0, 255);
    Color blackColor = myColor.GetColor(42, 0, 101, 255);

    Color bgColorBlack = myColor.GetColor(0, 0, 0, 178);
    Color bgColorWhite = myColor.GetColor(255, 255, 255, 178);

    [HideInInspector]
    public Collider collider;

    // 연출관련
    [SerializeField]
    AnimationCurve easeAnim;
    [SerializeField]
    AnimationCurve heightAnimCurve;

    // 상자에 따른 오브젝트
    [SerializeField]
    GameObject silver;
    [SerializeField]
    GameObject gold;
    [SerializeField]
    GameObject red;
    [SerializeField]
    GameObject black;

    [SerializeField]
    RewardBoxStatus myBoxData;

    [SerializeField]
    Transform iconTransform;

    [SerializeField]
    ParticleSystem ps;


    // 외부 UI 변경 관련
    [SerializeField]
    Graphic[] changeColors;

    [SerializeField]
    Image fillamountBGImage;

    [SerializeField]
    Text leftTimeText;
    [SerializeField]
    Text nameText;


    [SerializeField]
    ParticleSystem[] particles;

    private void Awake()
    {
        collider = GetComponent<Collider>();
        // Started by name so OnTriggerEnter and OnTriggerExit can stop it with the string
        // overload, which only stops coroutines started by name.
        StartCoroutine("DisappearCoroutine");
    }
    Coroutine repeatCheckCoroutine;

    // ui 관련
    IEnumerator DisappearCoroutine()
    {
        // 181초후 사라짐. 그 사이 알라딘이 타고 있으면 스탑
        float totalTime = 0;
        // 181 seconds in total.
        float duration = 1 + 60 * 3;

        StringBuilder sb = new StringBuilder();
        sb.Capacity = 10;
        while (true)
        {
            totalTime += Time.deltaTime;
            float leftTime = duration - totalTime;

            sb.Length = 0;
            // Worked example: leftTime 125.7 gives (int)(125.7/60) = 2 and (int)(125.7 % 60) = 5,
            // formatted as "2:05".
            sb.Append((int)(leftTime / 60));
            sb.Append(":");
            sb.Append(string.Format("{0:00}", (int)(leftTime % 60)));
            leftTimeText.text = sb.ToString();

            // The background fill grows from 0 to 1 as time runs out.
            fillamountBGImage.fillAmount = Mathf.Clamp01(totalTime / duration);

            if (leftTime <= 0)
                break;

            yield return null;
        }

        // Overwrites whatever the last frame drew, which can be a negative remainder when leftTime
        // passed below zero.
        leftTimeText.text = "0:00";
        // Shrinks over 0.6 seconds and destroys the object only once the tween completes.
        transform.DOScale(0, 0.6f).SetEase(Ease.InBack).OnComplete(() =>
       {
           Destroy(gameObject);
       });
    }

    void OnEnable()
    {
        transform.localScale = Vector3.zero;
        transform.DOScale(1, 0.8f).SetEase(Ease.OutBack);
        // The icon starts at zero and grows only after the 0.8 second box pop-in finishes, because
        // of the matching delay.
        iconTransform.localScale = Vector3.zero;
        iconTransform.DOScale(1, 0.8f).SetEase(Ease.OutBack).SetDelay(0.8f);

        // Reapplies the stored grade and level every time the box is enabled.
        SetRewardBox(myBoxData.boxType, myBoxData.level);
    }

    void SelfDestroy()
    {
        Destroy(gameObject);
    }

    public void SetRewardBox(ERewardBox grade, int level)
    {
        myType = grade;

        // All four models are hidden first so that exactly one is shown for the four handled
        // grades. Any other value leaves them all hidden and the colors unchanged.
        silver.SetActive(false);
        gold.SetActive(false);
        red.SetActive(false);
        black.SetActive(false);

        switch (myType)
        {
            case ERewardBox.BRONZE:
                silver.SetActive(true);
                fillamountBGImage.color = bgColorBlack;
                nameText.text = "BRONZE";
                foreach (var item in changeColors)
                {
                    item.color = bronzeColor;
                }
                foreach (var item in particles)
                {
                    item.startColor = bronzeColor;
                }
                break;
            case ERewardBox.SILVER:
                gold.SetActive(true);
                fillamountBGImage.color = bgColorBlack;
                nameText.text = "SILVER";
                foreach (var item in changeColors)
                {
                    item.color = silverColor;
                }
                foreach (var item in particles)
                {
                    item.startColor = silverColor;
                }
                break;
            case ERewardBox.GOLD:
                red.SetActive(true);
                fillamountBGImage.color = bgColorBlack;
                nameText.text = "GOLD";
                foreach (var item in changeColors)
                {
                    item.color = goldColor;
                }
                foreach (var item in particles)
                {
                    item.startColor = goldColor;
                }
                break;
            case ERewardBox.BLACK:
                black.SetActive(true);
                fillamountBGImage.color = bgColorWhite;
                nameText.text = "BLACK";
                foreach (var item in changeColors)
                {
                    item.color = blackColor;
                }
                foreach (var item in particles)
                {
                    item.startColor = blackColor;
                }
                break;
        }

        // Worked example: a level of 0 becomes 1 and 5000 becomes 1000.
        level = Mathf.Clamp(level, 1, 1000);
        this.level = level;

        // A fresh status object holds the clamped level and grade. GoMoveTarget later hands it to
        // the main UI.
        myBoxData = new RewardBoxStatus();
        myBoxData.level = level;
        myBoxData.boxType = grade;
    }


    // 알라딘 배에 부딛침
    void OnTriggerEnter(Collider other)
    {
        // 체크 부분
        ShipController shipController = other.GetComponentInParent<ShipController>();
        if (shipController != null)
        {
            // The countdown is paused while a ship is inside, so the box cannot vanish during a
            // pickup or retry.
            StopCoroutine("DisappearCoroutine");
            UI_ItemRewardBox emptyBox = null;
            if (UI_Manager.Instance.ui_mainGame.ui_chestPanel.IsHaveEmptySlot(ref emptyBox))
            {
                // Disabling the collider before the flight keeps later contacts from starting a
                // second flight.
                collider.enabled = false;
                StartCoroutine(GoMoveTarget(shipController.transform));
            }
            else
            {
                // The null check keeps only one retry loop running at a time.
                if (repeatCheckCoroutine == null)
                    repeatCheckCoroutine = StartCoroutine(RepeatCheck());
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        // 체크 부분
        ShipController shipController = other.GetComponentInParent<ShipController>();
        if (shipController != null)
        {
            // Stopping before starting leaves a single countdown, and it restarts from the full
            // 181 seconds rather than resuming.
            StopCoroutine("DisappearCoroutine");
            StartCoroutine("DisappearCoroutine");

            if (repeatCheckCoroutine != null)
                StopCoroutine(repeatCheckCoroutine);

            // Cleared so a later entry can start a new retry loop.
            repeatCheckCoroutine = null;
        }
    }

    // 상자를 비우기 위해 외부에서 들어감
    IEnumerator RepeatCheck()
    {
        // The first check happens at once; later checks follow every 2 seconds, and each failure
        // triggers the panel's alarm.
        WaitForSeconds wait = new WaitForSeconds(2.0f);
        UI_ItemRewardBox emptyBox = null;
        while (true)
        {
            if (UI_Manager.Instance.ui_mainGame.ui_chestPanel.IsHaveEmptySlot(ref emptyBox))
            {
                collider.enabled = false;
                // Flies to the game manager's player ship rather than to the collider that
                // entered, since that reference is not kept here.
                StartCoroutine(GoMoveTarget(GameManager.Instance.playerShipController.transform));
                // Reset before leaving so OnTriggerExit does not try to stop a finished loop.
                repeatCheckCoroutine = null;
                break;
            }
            UI_Manager.Instance.ui_mainGame.ui_chestPanel.Alarm();
            yield return wait;
        }
    }

    // 배로 이동
    IEnumerator GoMoveTarget(Transform trans)
    {
        // The icon shrinks and the particles stop as the flight begins.
        iconTransform.DOScale(0, 0.3f);
        ps.Stop();

        // 커브에 의한 위치 이동 코드
        float duration = 0.7f;
        float totalTime = 0f;
        float maxHeight = 5.0f;
        Vector3 startPos = transform.position;

        // 워프 같은 연출이기 때문에 모두 정지함
        transform.DOKill();
        transform.DORotate(new Vector3(Random.Range(-1000f, 1000f), Random.Range(-1000f, 1000f), Random.Range(-1000f, 1000f)), duration, RotateMode.FastBeyond360);
        while (true)
        {
            totalTime += Time.deltaTime;
            float percent = totalTime / duration;

            // easeAnim maps progress to the horizontal blend, and heightAnimCurve maps it to
            // height.
            float evalValue = easeAnim.Evaluate(percent);
            float heightValue = heightAnimCurve.Evaluate(percent);

            if (percent >= 0.5f)
            {
                // Only the second half shrinks the box: percent 0.75 gives an offset of 0.5 and a
                // scale of 0.5. Mathf.Lerp clamps, so overshoot stays at 0.
                float percentOffset = percent * 2 - 1;
                float scaleValue = Mathf.Lerp(1f, 0f, percentOffset);
                transform.localScale = Vector3.one * scaleValue;
            }

            // The height is absolute, from 0 to 5, ignoring the y of both the start and the
            // target.
            float height = Mathf.Lerp(0, maxHeight, heightValue);

            // The target's current position is read each frame, so the box follows a moving ship.
            Vector3 pos = Vector3.Lerp(startPos, trans.position, evalValue);
            pos.y = height;
            transform.position = pos;

            // The loop ends on the first frame past the 0.7 second duration, after placing the box
            // one last time.
            if (percent > 1)
                break;
            yield return null;
        }

        UI_Manager.Instance.ui_mainGame.AddRewardBox(myBoxData);

        SelfDestroy();
    }

}
