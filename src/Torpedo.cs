using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Torpedo : MonoBehaviour
{
    [SerializeField]
    private Transform modelTrans;

    [HideInInspector]
    public Transform transform;
    [HideInInspector]
    public Rigidbody rigidbody;

    [SerializeField]
    private AnimationCurve veloAnimCurve;
    [SerializeField]
    private GameObject waterSplashObj;

    [HideInInspector]
    public Hit myHit;
    private Collider myCollider;
    private bool isCollision;

    /// <summary>
    /// transform, rigidbody, collider, myHit 컴포넌트 연동. hittingAction에 Collision 함수 추가.
    /// </summary>
    void Awake()
    {
        transform = GetComponent<Transform>();
        rigidbody = GetComponent<Rigidbody>();
        myCollider = GetComponent<Collider>();
        myHit = GetComponent<Hit>();
        waterSplashObj.SetActive(false);
        // Hit calls hittingAction before it deals damage, so Collision runs on the first valid
        // contact.
        myHit.hittingAction += Collision;
    }

    /// <summary>
    /// 활성화되면 가속 코루틴 시작
    /// </summary>
    void OnEnable()
    {
        StartCoroutine("Acceleration");
    }

    /// <summary>
    /// 충돌 발생시 모델 비활성화, 폭팔 이펙트, 카메라 쉐이크 발생, 2초 뒤 삭제, 충돌상태로 설정
    /// </summary>
    private void Collision()
    {
        modelTrans.gameObject.SetActive(false);
        myCollider.enabled = false;
        rigidbody.velocity = Vector3.zero;
        waterSplashObj.SetActive(true);
        CameraShakeManager.Instance.CameraShake(0.3f, 1f, true);
        Destroy(gameObject, 2f);
        StopCoroutine("Acceleration");
        isCollision = true;
    }

    /// <summary>
    /// 발사 후 가속, 일정 시간이 지나면 어뢰 제거
    /// </summary>
    /// <returns></returns>
    private IEnumerator Acceleration()
    {
        float totalTime = 0f;
        float duration = 0.8f;
        WaitForFixedUpdate wait = new WaitForFixedUpdate();
        while (true)
        {
            if (isCollision) { yield break; }
            
            totalTime += Time.fixedDeltaTime;
            // Speed follows the curve up to 150 over 0.8 seconds, then holds because the velocity
            // is no longer set.
            float ratio = totalTime / duration;
            ratio = veloAnimCurve.Evaluate(ratio);
            float velocity = Mathf.Lerp(0f, 150f, ratio);

            rigidbody.velocity = transform.forward * velocity;

            if (ratio >= 1f) { break; }
            yield return wait;
        }

        // With no hit, the torpedo runs three more seconds, hides, and is destroyed two seconds
        // later.
        yield return new WaitForSeconds(3f);
        modelTrans.gameObject.SetActive(false);
        myCollider.enabled = false;
        rigidbody.velocity = Vector3.zero;
        yield return new WaitForSeconds(2f);
        Destroy(gameObject);
    }
}
