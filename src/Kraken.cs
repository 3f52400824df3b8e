/*
 * Kraken boss that registers three attack patterns, spawns four cannon legs around itself at start
 * and keeps turning toward the player. The patterns raise legs under or ahead of the player after
 * a warning, and spawn small krakens behind the player. Every leg goes through SpawnLeg, which
 * tracks it in legList so Reset, Die and OnDestroy can remove it. KrakenHammerParticle is a
 * separate component that plays splash sounds and shows a particle object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Kraken : Boss
{
	[SerializeField] GameObject warningSrc;

	const float firstPattern = 100;
	const float secondPattern = 60;
	const float thirdPattern = 30;

    [SerializeField] Transform modelTrans;
    [Header("=================")]
    [SerializeField] GameObject legSrc;
    [SerializeField] GameObject legHammerSrc;
    [SerializeField] GameObject legCannonSrc;
    [SerializeField] GameObject krakenMiniSrc;
    [Header("=================")]
    [SerializeField] GameObject destroyParticleObj;
    [SerializeField] GameObject destroyParticleSrc;

    List<KrakenLeg> legList = new List<KrakenLeg>();

    int krakenLegHealth;
    int swipeDamage;
    int hammerDamage;
    int cannonDamage;
    int miniKrakenDamage;
    int miniKrakenHealth;

    protected override void Awake()
    {
        base.Awake();

        // The constants are passed as the second argument here, and thirdPattern is also used as
        // the first argument and as the spawn distance ahead of the player.
        AddPattern(12f, firstPattern, SpawnBelowPlayer);
        AddPattern(thirdPattern, secondPattern, SpawnFrontPlayer);
        AddPattern(7f, secondPattern, SpawnMiniKraken);
    }

    void DataCalculation()
    {
        int dataIndex = Mathf.Clamp(status.bossLevel - 1, 0, 999);
        EShipMain shipType = (EShipMain)Mathf.Clamp((status.bossLevel) / 100 + 1, 1, 10);
        MainShipDataData mainShipData = ShipDataManager.Instance.mainShipData.dataArray[dataIndex];
        ShipMainData sdata = ShipDataManager.Instance.GetMainData(shipType);

        // For Attack 10, cannonCount 4, Firecooltime 2 and a factor of 1, each leg gets 40 * 8 =
        // 320 health and the boss gets 20 * 1.9 * 80 = 3040. A row Health of 3600 gives cannon
        // 102, swipe 300 and hammer 360 damage.
        int eachDamage = mainShipData.Attack * sdata.cannonCount;
        int totalDamage = (int)(eachDamage / mainShipData.Firecooltime);

        cannonDamage = mainShipData.Health / 35;
        swipeDamage = mainShipData.Health / 12;
        hammerDamage = mainShipData.Health / 10;
        miniKrakenDamage = mainShipData.Health / 25;

        float factor = EnemySpawnManager.Instance.EnemyHealthFactor;

        krakenLegHealth = (int)(eachDamage * 8f * factor);
        miniKrakenHealth = (int)(eachDamage * 1.5f * factor);
        myHealth.SetHealthPoint((int)(totalDamage * 1.9f * 80f * factor));
    }

    /// <summary>
    /// Start is a coroutine. Data is computed before the first legs spawn, so they get cannon
    /// damage. The loop then eases the facing toward the player each frame and waits while there is
    /// no player ship.
    /// </summary>
    IEnumerator Start()
    {
        ShipBase player = GameManager.Instance.playerShip;

        DataCalculation();

        SpawnKrakennon();

        while (true)
        {
            if (player == null)
            {
                player = GameManager.Instance.playerShip;
                yield return null;
                continue;
            }
            Vector3 toPlayer = player.transform.position - transform.position;
            transform.forward = Vector3.Lerp(transform.forward, toPlayer.normalized, Time.deltaTime);
			yield return null;
        }
    }

    /// <summary>
    /// Places cannon-type legs at the four diagonal corners 15 units away, each with a random yaw.
    /// </summary>
    public void SpawnKrakennon()
    {
        // KrakenNon는 리젠 불가
        KrakenLeg leg = SpawnLeg(transform.position + new Vector3(-15, 0, -15), Quaternion.Euler(0, Random.Range(0f, 360f), 0), 3);
        leg.SetDamage(cannonDamage);
        legList.Add(leg);
        leg = SpawnLeg(transform.position + new Vector3(-15, 0, 15), Quaternion.Euler(0, Random.Range(0f, 360f), 0), 3);
        leg.SetDamage(cannonDamage);
        legList.Add(leg);
        leg = SpawnLeg(transform.position + new Vector3(15, 0, -15), Quaternion.Euler(0, Random.Range(0f, 360f), 0), 3);
        leg.SetDamage(cannonDamage);
        legList.Add(leg);
        leg = SpawnLeg(transform.position + new Vector3(15, 0, 15), Quaternion.Euler(0, Random.Range(0f, 360f), 0), 3);
        leg.SetDamage(cannonDamage);
        legList.Add(leg);
    }

    protected override void Reset()
    {
        base.Reset();

        foreach (KrakenLeg leg in legList) if (leg != null) Destroy(leg.gameObject);
        legList.Clear();

        SpawnKrakennon();
    }

    protected override void Die()
    {
        base.Die();

        if (isDie)
        {
            return;
        }
        isDie = true;

        StopCoroutine("CheckPattern");
        // The legs die with the boss. OnDestroy later destroys any leg objects still present.
        foreach (KrakenLeg leg in legList) if (leg != null) leg.Die();

        StartCoroutine(DieAction());
    }

    private void OnDestroy()
    {
        foreach (KrakenLeg leg in legList) if (leg != null) Destroy(leg.gameObject);
    }

    IEnumerator DieAction()
    {
        // The 3 s shake overlaps ten bursts, 0.2 to 0.4 s apart, placed within 15 units sideways
        // and 10 to 20 units up. Then the model hides, the death particles show, and the reward
        // spawns 3 s later.
        modelTrans.DOShakePosition(3f, 0.7f, 100, 90, false, true);

        for (int i = 0; i < 10; i++)
        {
            Vector3 pos = transform.position + new Vector3(Random.Range(-15f, 15f), Random.Range(10f, 20f), Random.Range(-15f, 15f));
            GameObject go = Instantiate(destroyParticleSrc, pos, Quaternion.identity);
            go.transform.localScale = Vector3.one * 5;
            yield return new WaitForSeconds(Random.Range(0.2f, 0.4f));
        }

        modelTrans.gameObject.SetActive(false);
        destroyParticleObj.SetActive(true);

        yield return new WaitForSeconds(3f);

        // 보상 지급
        SpawnReward();
        Destroy(gameObject);
    }

    void SpawnMiniKraken()
    {
        AudioManager.Instance.PlaySFX("kraken_mini_spawn");

        ShipBase player = GameManager.Instance.playerShip;
        // Places the mini kraken 15 units behind the player and up to 15 units sideways, since the
        // int Random.Range gives -15 to 14. A player ship must exist, because it is read here
        // without a check.
        Vector3 dir = -player.transform.forward * 15 + player.transform.right * Random.Range(-15, 15);

        Vector3 pos = player.transform.position + dir;
        Instantiate(krakenMiniSrc, pos, Quaternion.identity);
    }

    void SpawnFrontPlayer()
    {
        StartCoroutine(FrontPlayerRoutine());
    }

    IEnumerator FrontPlayerRoutine()
    {
        ShipBase player = GameManager.Instance.playerShip;
        GameObject[] warningObjs = new GameObject[3];
        Vector3[] pos = new Vector3[3];
        Quaternion[] rot = new Quaternion[3];
        KrakenLeg[] leg = new KrakenLeg[3];

        float range = thirdPattern;

        // One leg goes 30 units straight ahead, turned to face back. Two more go 30 to 50 units
        // ahead, offset to each side. The positions are fixed now, so the player can steer away
        // during the 3 s warning.
        pos[0] = player.transform.position + player.transform.forward * range;
        pos[1] = player.transform.position + player.transform.forward * Random.Range(range, range + 20) + player.transform.right * Random.Range(20f, 15f);
        pos[2] = player.transform.position + player.transform.forward * Random.Range(range, range + 20) + player.transform.right * -Random.Range(20f, 15f);

        rot[0] = player.transform.rotation * Quaternion.Euler(0f, 180f, 0f);
        rot[1] = player.transform.rotation * Quaternion.Euler(0f, Random.Range(0f, 360f), 0f);
        rot[2] = player.transform.rotation * Quaternion.Euler(0f, Random.Range(0f, 360f), 0f);

        for (int i = 0; i < 3; i++)
        {
            GameObject obj = Instantiate(warningSrc, pos[i] + Vector3.up * 0.1f, Quaternion.Euler(90f, 0f, 0f));
            warningObjs[i] = obj;
        }

        yield return new WaitForSeconds(3f);

        foreach (GameObject item in warningObjs)
        {
            Destroy(item);
        }

        for (int i = 0; i < pos.Length; i++)
        {
            // 맨 앞은 swipe 공격, 나머지는 hammer 공격
            leg[i] = SpawnLeg(pos[i], rot[i], i == 0 ? 2 : 1);
            if (i == 0)
            {
                leg[i].SetDamage(swipeDamage);
            }
            else
            {
                leg[i].SetDamage(hammerDamage);
            }
        }

        // The legs appear at once but attack 0.7 s later.
        yield return new WaitForSeconds(0.7f);

        for (int i = 0; i < leg.Length; i++)
        {
            // 맨 앞은 swipe 공격, 나머지는 hammer 공격
            leg[i].AttackTrigger(i == 0 ? 2 : 1);
        }
    }

    void SpawnBelowPlayer()
    {
        StartCoroutine(BelowPlayerRoutine());
    }

    IEnumerator BelowPlayerRoutine()
	{
        float warningTime = 3f;

        ShipBase player = GameManager.Instance.playerShip;
        GameObject warningObj = Instantiate(warningSrc, player.transform.position + Vector3.up * 0.1f, Quaternion.Euler(90f, 0f, 0f));

        Transform warningTr = warningObj.transform;
        // The warning and the leg position are both taken at the start, and the warning does not
        // follow the player during the 3 s.
        Vector3 lastPos = warningTr.position = player.transform.position + Vector3.up * 0.1f;
        Quaternion lastRot = player.transform.rotation;

        yield return new WaitForSeconds(warningTime);

        Destroy(warningObj);

        // The int overload excludes 3, so type is 1 or 2 here.
        int type = Random.Range(1, 3);
        KrakenLeg leg = SpawnLeg(lastPos, lastRot, type);
        switch (type)
        {
            case 1:
                leg.SetDamage(swipeDamage);
                break;
            case 2:
                leg.SetDamage(hammerDamage);
                break;
            case 3:
                leg.SetDamage(cannonDamage);
                break;
        }
        yield return new WaitForSeconds(0.7f);

        leg.AttackTrigger(type);
    }

    KrakenLeg SpawnLeg(Vector3 pos, Quaternion rot, int type)
    {
        AudioManager.Instance.PlaySFX("kraken_leg_spawn");

        GameObject legPrefab = null;
        switch (type)
        {
            case 1:
                legPrefab = legSrc;
                break;
            case 2:
                legPrefab = legHammerSrc;
                break;
            case 3:
                legPrefab = legCannonSrc;
                break;
        }

        // Type must be 1, 2 or 3; any other value leaves legPrefab null.
        KrakenLeg leg = Instantiate(legPrefab, pos, rot).GetComponent<KrakenLeg>();
        // Every leg gets the same health. Each is added to legList so the boss can clear it later.
        leg.myHealth.SetHealthPoint(krakenLegHealth);

        legList.Add(leg);

        return leg;
    }
}

/// <summary>
/// Plays the swipe and splash sounds and turns on the particle object.
/// </summary>
public class KrakenHammerParticle : MonoBehaviour
{
    [SerializeField] GameObject particleObj;

    public void ParticleOn()
    {
        AudioManager.Instance.PlaySFX("boss_swipe");
        particleObj.SetActive(true);
        AudioManager.Instance.PlaySFX("boss_water_splash");
    }
}
