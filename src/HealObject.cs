using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HealObject : MonoBehaviour
{
    private Vector3 startPos;
    private Vector3 destPos;

    ///최고점까지 걸리는 시간
    private float mht = 0.4f;
    private float MAX_Y = 5f;

    ///z좌표상 진행 속도
    private float vz;
    ///x좌표상 진행 속도
    private float vx;
    ///y좌표상 진행 속도
    private float vy;
    ///중력 감속도
    private float g;
    ///총 비행시간
    private float dat;
    ///최대 높이 (start ~ peak 까지의 직선거리)
    private float mh;
    ///startPos와 destPos 간 y좌표 차이
    private float dh;

    /// Move()에서 Time.deltatime을 더할 변수
    private float t;

    /// 충돌체에 충돌되었는지 체크하는 변수
    private bool isTriggerOn;

    [SerializeField]
    private ParticleSystem myParticle;
    [SerializeField]
    private ParticleSystem particleBuster;
    private Health target;
    public int healAmount;

    /// <summary>
    /// Same arc as Barrel with a lower peak of 5 reached in 0.4 seconds. destPos is the target's
    /// position at launch, so a moving target is not followed.
    /// </summary>
    private void PreCalculate()
    {
        dh = destPos.y - startPos.y;
        mh = MAX_Y - startPos.y;
        g = 2 * mh / (mht * mht);
        vy = Mathf.Sqrt(2 * g * mh);

        float A = g;
        float B = -2 * vy;
        float C = 2 * dh;

        dat = (-B + Mathf.Sqrt(B * B - 4 * A * C)) / (2 * A);
        vx = -(startPos.x - destPos.x) / dat;
        vz = -(startPos.z - destPos.z) / dat;
    }

    /// <summary>
    /// 포물선 궤도상의 현재 위치 계산
    /// </summary>
    /// <returns></returns>
    private Vector3 Move()
    {
        t += Time.deltaTime;

        //비행 시간이 끝나면 Vector3.zero 반환
        if (t > dat) { return Vector3.zero; }

        float x = startPos.x + vx * t;
        float z = startPos.z + vz * t;
        float y = startPos.y + vy * t - 0.5f * g * t * t;

        return new Vector3(x, y, z);
    }

    public void Fire(Health target)
    {
        startPos = this.transform.position;
        this.target = target;
        destPos = target.transform.position;
        myParticle.Play();
        PreCalculate();
        this.StartCoroutine(Parabola());
    }

    private IEnumerator Parabola()
    {
        t = 0f;
        while (true)
        {
            Vector3 pos = Move();
            if (pos == Vector3.zero)
            {
                break;
            }

            this.transform.position = pos;

            yield return null;
        }

        myParticle.Stop();
        particleBuster.Emit(25);
        // Healing happens only on arrival; target must still exist by then.
        target.Heal(healAmount);

        yield return new WaitForSeconds(2f);
        this.gameObject.SetActive(false);
    }
}
