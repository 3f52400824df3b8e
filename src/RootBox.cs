/*
 * A pickup box that gathers Reward items and counts down 61 seconds, then shrinks and destroys
 * itself unless DontSelfDestroy is called. On enable it clears its rewards and grows in with its
 * collider off. When the grow-in ends, it enables the collider and may start the "goldbox"
 * tutorial, and it keeps spinning. A touching ship (Eagle colliders are ignored) or ForceRoot
 * sends it flying to the ship. GoMoveTarget then passes the collected rewards to UI_Manager,
 * destroys the box and may start the "firstbattle" tutorial. Rewards added before the object is
 * enabled are cleared by OnEnable.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


public class RootBox : MonoBehaviour
{
    [HideInInspector]
    public Transform transform;

    [SerializeField]
    Transform modelTrans;

    [HideInInspector]
    public Collider collider;

    [SerializeField]
    AnimationCurve easeAnim;
    [SerializeField]
    AnimationCurve heightAnimCurve;
    [SerializeField]
    GameObject particleObj;
    [SerializeField]
    ParticleSystem[] particles;

    [SerializeField]
    CanvasGroup tutorialMessageCanvasGroup;
    [SerializeField]
    GameObject tutoParticleObj;

    // ui 관련
    [SerializeField]
    GameObject canvasObj;
    [SerializeField]
    Text leftTimeText;
    [SerializeField]
    Image fillImage;

    private void Awake()
    {
        transform = GetComponent<Transform>();
        collider = GetComponent<Collider>();

        // Overwrites the serialized reference with the child named "Model".
        modelTrans = transform.Find("Model");

        // Started by name so DontSelfDestroy and OnTriggerEnter can stop it with the string
        // overload.
        StartCoroutine("SelfDestroy");

        // A small random tilt of up to 5 degrees and a random heading give each box a different
        // look.
        modelTrans.localRotation = Quaternion.Euler(Random.Range(-5f, 5f), Random.Range(0f, 360f), Random.Range(-5f, 5f));

    }

    // 이 UI matching을 사라지지 않도록
    public void DontSelfDestroy()
    {
        // Hides the countdown UI and stops the timer, while the collider stays active so the box
        // can still be picked up.
        canvasObj.SetActive(false);
        StopCoroutine("SelfDestroy");
    }

    IEnumerator SelfDestroy()
    {
        // 61초후 사라짐. 그 사이 알라딘이 타고 있으면 스탑
        float totalTime = 0;
        float duration = 60 + 1;
        int prevLeftTime = 0;
        while (true)
        {
            totalTime += Time.deltaTime;
            // Truncated to whole seconds, so a totalTime of 0.5 shows 60. The text is rewritten
            // only when that number changes.
            int leftTime = (int)(duration - totalTime);

            if (prevLeftTime != leftTime)
            {
                leftTimeText.text = leftTime.ToString();
            }

            // Unlike RewardBox, the fill drains from 1 to 0.
            fillImage.fillAmount = 1 - Mathf.Clamp01(totalTime / duration);

            prevLeftTime = leftTime;

            if (totalTime >= duration)
                break;

            yield return null;
        }

        // Turning off the collider keeps the box from being collected while it shrinks away.
        collider.enabled = false;
        transform.DOScale(0, 0.6f).SetEase(Ease.InBack).OnComplete(() =>
        {
            Destroy(gameObject);
        });
    }

    List<Reward> getRewardList = new List<Reward>();

    void OnEnable()
    {
        collider.enabled = true;
        getRewardList.Clear();
        // The collider stays off during the 0.5 second grow-in and is turned on only in the
        // tween's completion callback.
        collider.enabled = false;
        transform.localScale = Vector3.one * 0.4f;
        transform.DOScale(1, 0.5f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            collider.enabled = true;

            // The goldbox tutorial and its message fade-in are shown only if that tutorial has not
            // been completed before.
            if (!TutorialManager.Instance.IsHadTutorial("goldbox"))
            {
                TutorialManager.Instance.StartTutorial("goldbox");
                tutoParticleObj.SetActive(true);
                tutorialMessageCanvasGroup.gameObject.SetActive(true);
                tutorialMessageCanvasGroup.alpha = 0f;
                tutorialMessageCanvasGroup.DOFade(1f, 0.4f);
            }
        });

        // One full turn every 30 seconds, looping forever until GoMoveTarget kills the tween.
        transform.DORotate(new Vector3(0, 360, 0), 30f, RotateMode.FastBeyond360).SetLoops(-1);
    }

    // 알라딘 배에 부딛침
    void OnTriggerEnter(Collider other)
    {
        // Only the entering collider's own object is checked for Eagle, not its parents.
        if (other.GetComponent<Eagle>() != null)
            return;

        // 체크 부분
        ShipController shipController = other.GetComponentInParent<ShipController>();
        if (shipController != null)
        {
            // Stopping the countdown keeps it from destroying the box during the flight.
            StopCoroutine("SelfDestroy");

            collider.enabled = false;

            // 튜토리얼 끔
            if (!TutorialManager.Instance.IsHadTutorial("goldbox") && TutorialManager.Instance.IsPlaying("goldbox"))
            {
                TutorialManager.Instance.Off();
            }

            StartCoroutine(GoMoveTarget(shipController.transform));


            AudioManager.Instance.PlaySFX("item_root");
        }
    }

    public void ForceRoot()
    {
        // Plays a burst of 60 particles per system, then flies to the game manager's player ship
        // with no tutorial handling and no sound.
        particleObj.SetActive(true);
        particleObj.transform.rotation = Quaternion.Euler(90, 0, 0);
        collider.enabled = false;
        foreach (var item in particles)
        {
            item.Emit(60);
        }
        StartCoroutine(GoMoveTarget(GameManager.Instance.playerShip.transform));
    }

    IEnumerator GoMoveTarget(Transform trans, float delay = 0.0f)
    {
        // Callers shown here use the default delay, so the flight starts at once.
        if (delay != 0)
            yield return new WaitForSeconds(delay);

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

            float evalValue = easeAnim.Evaluate(percent);
            float heightValue = heightAnimCurve.Evaluate(percent);

            if (percent >= 0.5f)
            {
                float percentOffset = percent * 2 - 1;
                float scaleValue = Mathf.Lerp(1f, 0f, percentOffset);
                transform.localScale = Vector3.one * scaleValue;
            }

            float height = Mathf.Lerp(0, maxHeight, heightValue);

            Vector3 pos = Vector3.Lerp(startPos, trans.position, evalValue);
            pos.y = height;
            transform.position = pos;

            if (percent > 1)
                break;
            yield return null;
        }


        // Passes every reward gathered through AddReward, along with the box's final position.
        UI_Manager.Instance.AddReward(transform.position, getRewardList.ToArray());

        // Destroy takes effect at the end of the frame, so the tutorial check below still runs.
        Destroy(gameObject);

        // Starts firstbattle only if it is neither finished nor already playing.
        if (!TutorialManager.Instance.IsHadTutorial("firstbattle") && !TutorialManager.Instance.IsPlaying("firstbattle"))
        {
            TutorialManager.Instance.StartTutorial("firstbattle");
        }
    }

    public void AddReward(Reward reward)
    {
        getRewardList.Add(reward);
    }

    /// <summary>
    /// Appends each given reward in order; an empty call adds nothing.
    /// </summary>
    public void AddReward(params Reward[] reward)
    {
        foreach (var item in reward)
        {
            getRewardList.Add(item);
        }
    }
}
