/*
 * Homing missile driven by two coroutines that Fire starts together: JustGo pushes it along its
 * own forward axis every physics step at speed 20, while FlyToTarget waits until it climbs above y
 * 17 and then turns that forward axis toward the target over an eased 1.6 s blend. The base
 * CheckFloor also runs, so touching water ends the flight as well. Trail particles are stopped on
 * enable and disable and only play once JustGo starts, and the first non-null parent seen on
 * enable is restored before the pooled object goes inactive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GuideProjectile : Projectile
{
    /// <summary>
    /// 몇 초 뒤에 유도가 작동하고 유도 계수는 어떻게 될것인가?
    /// </summary>
    [SerializeField]
	private AnimationCurve animCurve;
    [SerializeField]
    private ParticleSystem[] particles;

    /// <summary>
    /// Optional; while it is null, FlyToTarget keeps the launch heading.
    /// </summary>
    private Transform targetTrans;
    private Transform parent;
    private float speed = 5f;

    public void SetTarget(Transform trans)
    {
        targetTrans = trans;
    }

    /// <summary>
    /// 유도액션 실행
    /// </summary>
	public override void Fire()
    {
        speed = 20f;
        if (gameObject.activeSelf)
        {
            StartCoroutine(FlyToTarget());
            StartCoroutine(JustGo());
            CheckFloor();
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        if (parent == null)
        {
            parent = transform.parent;
        }
        foreach (ParticleSystem particle in particles)
        {
            particle.Stop();
        }
    }
    void OnDisable()
    {
        foreach (ParticleSystem particle in particles)
        {
            particle.Stop();
        }
    }

    protected override void BeforeInactive()
    {
        transform.parent = parent;
    }

    /// <summary>
    /// 바라보는 방향으로 계속 진행
    /// </summary>
    /// <returns></returns>
    private IEnumerator JustGo()
    {
        foreach (ParticleSystem particle in particles)
        {
            particle.Play();
        }
        WaitForFixedUpdate wait = new WaitForFixedUpdate();
        while (true)
        {
            // Each physics step moves speed times the fixed step, e.g. 20 × 0.02 = 0.4 units with
            // a 0.02 s step.
            transform.position += transform.forward * speed * Time.fixedDeltaTime;

            // Leaving the height band from −10 to 50 deactivates the missile.
            if (transform.position.y > 50)
            {
                gameObject.SetActive(false);
            }
            else if (transform.position.y < -10)
            {
                gameObject.SetActive(false);
            }

            yield return wait;
        }
    }
    /// <summary>
    /// 쏜 미사일이 무엇과 충돌했을때 폭발 이펙트 생성 및 파티클 정지
    /// </summary>
    protected override void Particle()
    {
        GameObject particle = null;
        if (ObjectPoolManager.TryGetNextObject("GuideExplosion", transform.position, Quaternion.identity, out particle))
        {
            particle.transform.localScale = Vector3.one * 1.6f;
        }
        foreach (ParticleSystem particleSystem in particles)
        {
            particleSystem.Stop();
        }
    }

    /// <summary>
    /// 어느 정도 일정 Y라인까지 올라갔을때부터 목표에다가 방향을 잡고 가는 그러한 플로우
    /// </summary>
    /// <returns></returns>
    private IEnumerator FlyToTarget()
    {
        float totalTime = 0f;
        float duration = 1.6f;

        // Heading at launch is the fixed start point of the Slerp, so each frame blends from it
        // rather than compounding turns.
        Vector3 startForward = transform.forward;
        
        yield return new WaitUntil(() => transform.position.y > 17f);

        float ratio;
        while (true)
        {
            totalTime += Time.deltaTime;

            // Example: 0.8 s after rising gives 0.5 before the curve reshapes it; the loop ends
            // once the curve value reaches 1.
            ratio = Mathf.Clamp01(totalTime / duration);
            ratio = animCurve.Evaluate(ratio);

            ///목표물이 있다면
            if (targetTrans)
            {
                ///목표물로 시선을 바꿈
                Vector3 targetDir = (targetTrans.position - transform.position).normalized;
                transform.forward = Vector3.Slerp(startForward, targetDir, ratio);
            }

            if (ratio >= 1f) { break; }

            yield return null;
        }
    }
}
