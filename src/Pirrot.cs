/*
 * Heals the player's main ship and each sub ship by a fixed share of their maximum HP once per
 * interval, skipping ships at full HP and pausing entirely while GameManager is missing or
 * IsInIsland is true; its particle plays on ticks where anything was healed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 전투중에 아군 함선에게 체력을 회복하게 해주는 스크립트
/// </summary>
public class Pirrot : MonoBehaviour
{
    [SerializeField]
    private float intervalTime = 1f;
    [Range(0.01f, 1f)]
    [SerializeField]
    private float healPercent = 0.01f;

    [SerializeField]
    private ParticleSystem myParticle;
    public Transform modelTrans;

    void Awake()
    {
        if (modelTrans == null)
        {
            modelTrans = transform.Find("Model");
        }
    }

    IEnumerator Start()
    {
        float totalTime = 0f;

        while (true) //무한 루프
        {
            if (GameManager.Instance == null || GameManager.Instance.IsInIsland) //섬 내부에 있으면 회복X
            {
                // Resetting means time spent on an island isn't banked toward an immediate heal on
                // leaving.
                totalTime = 0f;
                yield return null;
                continue; //while의 처음으로 돌아간다.
            }

            totalTime += Time.deltaTime; //시간 증가

            if (totalTime >= intervalTime)
            {
                // Subtracting keeps the overshoot, so a 1.02 s total leaves 0.02 s toward the next
                // tick.
                totalTime -= intervalTime;
                bool isHeal = false; //힐을 했는가 안했나
                int heal;

                if (GameManager.Instance.playerShip.myHealth.HpRatio < 1) //메인함선이 풀피가 아니면
                {
                    // The cast truncates: HP_MAX 250 at 0.01 gives 2.5, healed as 2.
                    heal = (int)(GameManager.Instance.playerShip.myHealth.HP_MAX * healPercent); //회복량을 계산
                    GameManager.Instance.playerShip.myHealth.Heal(heal); //메인함선 회복
                    GameManager.Instance.GenerateHealParticle(GameManager.Instance.playerShip.transform);
                    isHeal = true;
                }

                foreach (ShipSubController sub in GameManager.Instance.playerShipController.subShipList)
                {
                    if (sub.myShip.myHealth.HpRatio < 1) //서브 함선이 풀피가 아니면
                    {
                        isHeal = true;
                        heal = (int)(sub.myShip.myHealth.HP_MAX * healPercent); //회복량을 계산
                        sub.myShip.myHealth.Heal(heal); //서브함선 회복
                        GameManager.Instance.GenerateHealParticle(sub.transform);
                    }
                }

                // Plays once per tick, however many ships were healed.
                if (isHeal)
                {
                    myParticle.Play();
                }
            }

            yield return null;
        }
    }
}
