using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Barrel : Projectile
{
    [SerializeField]
    private GameObject gasSmokeParticleSrc;

	private Vector3 startPos;
	private Vector3 destPos;

    ///최대 높이
	private float MAX_Y = 13f;
	private float mht = 0.9f;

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

    /// <summary>
    /// Move()에서 Time.deltatime을 더할 변수
    /// </summary>
	private float t;

    /// <summary>
    /// 충돌체에 충돌되었는지 체크하는 변수
    /// </summary>
    private bool isTriggerOn;

    /// <summary>
    /// Barrel 객체 파괴에 대한 판단을 상위 스크립트에 넘기게 하기 위해서 선언 : Barrel 객체를 파괴하는 스크립트가 있는가?
    /// </summary>
    [HideInInspector]
    public bool isDestroy;

    /// <summary>
    /// Fire() 를 하여 (Barrel) y좌표가 최대 맥스가 되는 최대높이 계산
    /// </summary>
    private void PreCalculate()
	{
        ///startPos(시작위치)와 destPos(도착위치) 간 y좌표 차이
		dh = destPos.y - startPos.y;
        ///최대 높이 (start ~ peak 까지의 직선거리)
		mh = MAX_Y - startPos.y;
        ///중력 감속도
		g = 2 * mh / (mht * mht);
		// Launch speed needed to rise mh under gravity g; with the defaults g = 2*mh/0.81, so the
		// peak is reached at exactly mht seconds.
		vy = Mathf.Sqrt(2 * g * mh);

		float A = g;
		float B = -2 * vy;
		float C = 2 * dh;

		// Larger root of 0.5*g*t^2 - vy*t + dh = 0, the time the arc comes back down to destPos.y
		// after passing the peak. If destPos lies above MAX_Y the root is negative and the result
		// is NaN.
		dat = (-B + Mathf.Sqrt(B * B - 4 * A * C)) / (2 * A);
		// Horizontal speed is constant, so x and z arrive at destPos at the same moment y does.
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
		if (t > dat) {return Vector3.zero;}

		float x = startPos.x + vx * t;
		float z = startPos.z + vz * t;
		// Standard projectile height: starts at startPos.y, peaks at MAX_Y when t = vy/g = mht.
		float y = startPos.y + vy * t - 0.5f * g * t * t;

		return new Vector3(x, y, z);
	}

    /// <summary>
    /// 활성화되면 트리거 체크 해제, t 0초로 초기화, rigidbody는 물리 사용하지 않게 kinematic으로 설정
    /// </summary>
	protected override void OnEnable()
	{
        base.OnEnable();
        isTriggerOn = false;

		// Flight time restarts on reuse from the pool; Fire resets it again.
		t = 0;
		// The arc is driven by setting transform.position, so physics must not move the barrel;
		// this overrides the base OnEnable, which makes the body non-kinematic.
		rigidbody.isKinematic = true;
    }

    /// <summary>
    /// 배럴 파괴에 따른 유독성 가스 발생 기능
    /// </summary>
    private void GenerateGas()
    {
        if (gasSmokeParticleSrc != null)
        {
            Vector3 pos = transform.position;
            // The gas is placed at a fixed height near the water surface rather than at the
            // barrel's height.
            pos.y = 0.5f;
            GameObject obj = GameObject.Instantiate(gasSmokeParticleSrc, pos, Quaternion.identity);
            BarrelGas barrelGas = obj.GetComponent<BarrelGas>();
            if (barrelGas != null)
            {
                // The gas takes the barrel's own layer, so it collides the way the barrel's
                // projectile layer does.
                barrelGas.SetLayer(gameObject.layer);
                barrelGas.damage = damage;
            }
            else
            {
                // A gas prefab without BarrelGas is expected to carry HitContinuous; if it has
                // neither, this line throws.
                HitContinuous hit = obj.GetComponent<HitContinuous>();
                hit.damage = damage;
            }
        }
    }

    /// <summary>
    /// 넘어온 time으로 최고점까지 걸리는 시간 설정
    /// </summary>
    /// <param name="time"></param>
	public void SetMaxHeightTime(float time = 0.9f)
	{
		mht = time;
	}

    /// <summary>
    /// 최대 높이 설정
    /// </summary>
    /// <param name="height"></param>
	public void SetMaxHeight(float height)
	{
		MAX_Y = height;
	}

    /// <summary>
    /// 시작위치와 도착위치를 지정하고 궤도 계산, 오브젝트가 활성화 상태면 Parabola 코루틴 시작, 바다 충돌 체크 실행
    /// </summary>
    /// <param name="startPos"></param>
    /// <param name="endPos"></param>
    public override void Fire(Vector3 startPos, Vector3 endPos)
	{
		t = 0;

		this.startPos = startPos;
		destPos = endPos;
		PreCalculate();

        // Coroutines cannot start on an inactive object, so Fire only computes the arc when the
        // barrel is disabled.
        if (gameObject.activeSelf)
        {
            StartCoroutine(Parabola());
            CheckFloor();
        }
    }

    /// <summary>
    /// OnTriggerEnter 오버라이드를 통하여 충돌체 충돌 체크
    /// </summary>
    /// <param name="other"></param>
    protected override void OnTriggerEnter(Collider other)
    {
        isTriggerOn = true;
    }

    /// <summary>
    /// 포물선 궤도로 이동 후 물보라와 유독성 가스를 생성하고, 2초 뒤 삭제 또는 비활성화
    /// </summary>
    /// <returns></returns>
	private IEnumerator Parabola()
	{
		while (true)
		{
            Vector3 pos = Move();
            if (pos == Vector3.zero)
            {
                break;
            }

            transform.position = pos;
            transform.Rotate(200 * Time.deltaTime, -400 * Time.deltaTime, 100 * Time.deltaTime);
			yield return null;
		}

        //물쪽으로 떨어짐.
        GameObject particle = null;
        // With no free splash the barrel lands without one.
        if (ObjectPoolManager.TryGetNextObject("WaterSplash03", transform.position, Quaternion.Euler(-90, 0, 0), out particle))
        {
            particle.transform.localScale = Vector3.one * 1.5f;
        }

        // The model is hidden but the object stays alive for two seconds so the splash and gas can
        // play out.
        modelTrans.gameObject.SetActive(false);

        //유독성 가스 발생
        GenerateGas();

        yield return new WaitForSeconds(2f); //2초 대기

        // isDestroy is set by the owner: pooled barrels are only deactivated, while one-off
        // barrels are destroyed.
        if (isDestroy) //삭제 조건이 참이면
        {
            Destroy(this.gameObject); // Barrel 오브젝트 삭제
        }
        else //삭제 조건이 false이면
        {
            this.gameObject.SetActive(false); //Barrel 오브젝트 비활성화
        }
    }
}
