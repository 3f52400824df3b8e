/*
 * Boss cannon turret that aims at the player within 50 units and fires an arcing barrel at a
 * marked spot on a 2 s cooldown. Update refills the ready flag. ForwardFollow, started on enable,
 * turns the barrel, shows a 2 s warning, fires and then clears the flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IslandBossCannon : MonoBehaviour
{
    const float limitRange = 50f;

    /// <summary>
    /// This field hides Component.transform and is filled in Awake, so it is null until Awake has
    /// run.
    /// </summary>
    [HideInInspector] public new Transform transform;

    Transform myCannonTrans;
    Transform fireTrans;
    [SerializeField] GameObject projectileSrc;
    [SerializeField] GameObject warnObjSrc;

	float coolTime = 2f;
    bool isFireReady;
    float totalTime;

    public int damage;

    void Awake()
    {
        transform = GetComponent<Transform>();
        myCannonTrans = transform.Find("boss_island_cannon");

        // The muzzle point is a child created at runtime on the barrel, so it turns with the
        // barrel.
        fireTrans = new GameObject("fireTrans").transform;
        fireTrans.SetParent(myCannonTrans);
        fireTrans.localPosition = new Vector3(0, 3.54f, 2.81f);
        fireTrans.localRotation = Quaternion.identity;
    }

    void OnEnable()
    {
        StartCoroutine(ForwardFollow());
    }

    private void Update()
    {
        if (!isFireReady)
        {
            totalTime += Time.deltaTime;
            if (totalTime >= coolTime)
            {
                // Subtracting keeps the overshoot. The timer does not run while a shot is ready.
                totalTime -= coolTime;

                isFireReady = true;
            }
        }
    }

    IEnumerator ForwardFollow()
    {
        WaitForEndOfFrame wait = new WaitForEndOfFrame();
        ShipBase player = GameManager.Instance.playerShip;
        while (true)
        {
            if(player == null)
            {
                player = GameManager.Instance.playerShip;
                yield return null;
                continue;
            }
            Vector3 toPlayer = player.transform.position - transform.position;

            float sqrMag = toPlayer.sqrMagnitude;

            // This compares squared lengths: a player 40 units away gives 1600, which is under
            // 2500, so the cannon can act.
            if (limitRange * limitRange > sqrMag)
            {
                toPlayer.y = 0f;
                toPlayer.Normalize();

                // A player more than 45 degrees from the cannon's own forward is ignored, which
                // limits each cannon to a cone.
                if (Vector3.Angle(transform.forward, toPlayer) > 45f)
                {
                    yield return null;
                    continue;
                }

                // 보스포신 회전
                myCannonTrans.transform.forward = Vector3.Lerp(myCannonTrans.transform.forward, toPlayer, Time.deltaTime * 5);
    
                if (isFireReady)
                {
                    // 목표 위치 지정 및 경고 보여줌.
                    Vector3 targetPos = player.transform.position;
                    // Half of the shots lead the target by 2.5 s of the player's velocity. The
                    // loop is paused during the 2 s wait that follows, so the barrel stops
                    // turning.
                    if(Random.value <= 0.5f)
                    {
                        targetPos += player.rigidbody.velocity * 2.5f;
                    }
                    GameObject warnObj = Instantiate(warnObjSrc, targetPos  + new Vector3(0, 0.1f, 0), Quaternion.Euler(90f, 0f, 0f));


                    yield return new WaitForSeconds(2f);
                    Destroy(warnObj);
  
                    // 포탄 발사
                    GameObject go = Instantiate(projectileSrc, fireTrans.position, Quaternion.identity);
                    Barrel barrel = go.GetComponent<Barrel>();
                    go.GetComponent<Hit>().damage = damage;

                    barrel.isDestroy = true;

                    float h = transform.position.y + 10f;
                    barrel.SetMaxHeight(h);
                    barrel.SetMaxHeightTime(0.5f);
                    barrel.Fire(fireTrans.position, targetPos);
          
                    isFireReady = false;
                }

            }

            yield return wait;
        }
    }   
}
