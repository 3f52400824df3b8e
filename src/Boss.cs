using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of every world boss. It owns the Health, the HP bar and the world-map icon, runs the
/// attack patterns the subclass registers in Awake, and marks the boss cleared when it dies.
/// A fight lasts while the player ship is within the longest pattern range; when the player
/// leaves or is gone, the boss heals up and calls Reset.
/// </summary>
public class Boss : MonoBehaviour
{
    class Pattern
    {
        public float coolTime;
        public float range;
        public float delay;
        public float timer;
        public System.Action action;
        public System.Func<bool> condition;
    }

    /// <summary>
    /// Set by WorldManager right after Instantiate, so it is not there yet in Awake or OnEnable.
    /// </summary>
    public BossStatus status;

    protected bool isDie;
    protected Health myHealth;
    protected Rigidbody rigidbody;

    // Created here, not in Awake, because subclasses call AddPattern from their own Awake.
    private List<Pattern> patternList = new List<Pattern>();
    private float engageRange = 0f;
    private bool isFighting = false;
    private bool isCleared = false;
    private HpBar hpBar;
    private GameObject mapIcon;
    private RectTransform mapIconRect;
    private bool isIconTried = false;

    private bool HasStatus
    {
        get { return status != null; }
    }

    protected virtual void Awake()
    {
        myHealth = GetComponent<Health>();
        rigidbody = GetComponent<Rigidbody>();

        if (myHealth != null)
        {
            myHealth.AddDieAction(Die);
            myHealth.AddHitAction(HpBarRefresh);
            myHealth.AddHealAction(HpBarRefresh);
            myHealth.AddHpSetAction(HpBarRefresh);

            // Registered like GhostStatue and KrakenLeg, so area skills find the boss.
            if (EnemySpawnManager.Instance != null)
            {
                EnemySpawnManager.Instance.AddOnlyHealth(myHealth);
            }
        }
    }

    protected void OnEnable()
    {
        // Started by name, because Kraken stops it with StopCoroutine("CheckPattern").
        // Coroutines stop when the object is disabled, so it is started again on every enable.
        StopCoroutine("CheckPattern");
        if (!isDie && !isCleared)
        {
            StartCoroutine("CheckPattern");
        }
    }

    protected void OnDisable()
    {
        SetFighting(false);
    }

    protected void LateUpdate()
    {
        // The icon waits for status, which WorldManager sets after Instantiate.
        if (!isIconTried && HasStatus && !isCleared)
        {
            isIconTried = true;
            CreateMapIcon();
        }

        if (mapIconRect != null)
        {
            mapIconRect.anchoredPosition = new Vector2(transform.position.x, transform.position.z);
        }

        if (hpBar)
        {
            hpBar.SetPosition(transform.position);
        }
    }

    /// <summary>
    /// coolTime: seconds between two runs. range: the pattern runs only while the player ship is
    /// within this distance of the boss. firstDelay: seconds before the first run. condition: an
    /// extra gate checked every frame. A pattern's clock only runs while it may run.
    /// </summary>
    protected void AddPattern(float coolTime, float range, System.Action pattern, float firstDelay = 0f, System.Func<bool> condition = null)
    {
        if (pattern == null)
        {
            return;
        }

        Pattern p = new Pattern();
        p.coolTime = Mathf.Max(0.1f, coolTime);
        p.range = range;
        p.delay = firstDelay;
        p.timer = firstDelay;
        p.action = pattern;
        p.condition = condition;
        patternList.Add(p);

        engageRange = Mathf.Max(engageRange, range);
    }

    IEnumerator CheckPattern()
    {
        // The first frame is skipped so the subclass Start has set the stats and the health.
        yield return null;

        while (!isDie && !isCleared)
        {
            // An exception in one frame must not end the coroutine.
            try
            {
                CheckFrame();
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
            }
            yield return null;
        }
    }

    void CheckFrame()
    {
        ShipBase player = null;
        float distance = float.MaxValue;
        if (GameManager.Instance != null && !GameManager.Instance.IsInIsland)
        {
            player = GameManager.Instance.playerShip;
        }
        if (player != null)
        {
            Vector3 diff = player.transform.position - transform.position;
            diff.y = 0f;
            distance = diff.magnitude;
        }

        SetFighting(distance <= (engageRange > 0f ? engageRange : 100f));

        // A dead player keeps the fight (it may be revived here) but is not attacked.
        if (isFighting && !player.IsDie)
        {
            RunPatterns(distance);
        }
    }

    void RunPatterns(float distance)
    {
        float dt = Time.deltaTime;
        for (int i = 0; i < patternList.Count; i++)
        {
            if (isDie || isCleared)
            {
                return;
            }

            Pattern p = patternList[i];
            // An exception in one pattern must not end the coroutine.
            try
            {
                if (distance > p.range)
                {
                    continue;
                }
                if (p.condition != null && !p.condition())
                {
                    continue;
                }

                p.timer -= dt;
                if (p.timer > 0f)
                {
                    continue;
                }
                // Adding keeps a steady rhythm; a long frame does not fire twice.
                p.timer = Mathf.Max(p.timer + p.coolTime, 0f);

                p.action();
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
            }
        }
    }

    void SetFighting(bool fighting)
    {
        if (isFighting == fighting)
        {
            return;
        }
        isFighting = fighting;

        if (GameManager.Instance != null)
        {
            GameManager.Instance.IsBossFighting = fighting;
        }

        if (fighting)
        {
            if (hpBar == null && HpBarManager.Instance != null)
            {
                hpBar = HpBarManager.Instance.Generate(ELayerType.Enemy, true);
            }
            HpBarRefresh();
        }
        if (hpBar)
        {
            hpBar.gameObject.SetActive(fighting);
        }

        // The fight ended without the boss dying: the player left or is gone.
        if (!fighting && !isDie && !isCleared && gameObject.activeInHierarchy)
        {
            Reset();
        }
    }

    void HpBarRefresh()
    {
        if (hpBar && myHealth != null)
        {
            hpBar.SetGauge(myHealth.HpRatio);
        }
    }

    /// <summary>
    /// Back to the state before the fight: full health and every pattern on its first delay.
    /// </summary>
    protected virtual void Reset()
    {
        if (myHealth != null)
        {
            myHealth.SetFullHp();
        }
        foreach (Pattern p in patternList)
        {
            p.timer = p.delay;
        }
    }

    /// <summary>
    /// Runs on every call (subclasses call it before their own isDie guard), but acts only once.
    /// </summary>
    protected virtual void Die()
    {
        if (isCleared)
        {
            return;
        }
        isCleared = true;

        SetFighting(false);

        if (hpBar)
        {
            Destroy(hpBar.gameObject);
        }

        if (HasStatus && !string.IsNullOrEmpty(status.bossKey))
        {
            PlayerInfo.Instance.SetClearBoss(status.bossKey, true);
        }

        IconDestroy();
        CreateClearIcon();
    }

    /// <summary>
    /// Drops gold crates around the boss, like an enemy ship's loot: twice the sheet's gold per
    /// crate at the boss level, doubled with the double-gold item.
    /// </summary>
    protected void SpawnReward()
    {
        const int boxCount = 10;

        if (GameManager.Instance == null || ShipDataManager.Instance == null || ShipDataManager.Instance.enemyReward == null)
        {
            return;
        }
        var rows = ShipDataManager.Instance.enemyReward.dataArray;
        if (rows == null || rows.Length == 0)
        {
            return;
        }

        int level = HasStatus ? status.bossLevel : 1;
        long gold = rows[Mathf.Clamp(level - 1, 0, rows.Length - 1)].Normalgold;
        gold *= 2;
        if (PlayerInfo.Instance.myData.isGetDouble)
        {
            gold *= 2;
        }

        for (int i = 0; i < boxCount; i++)
        {
            // Spread evenly around the boss, 10 to 25 units out, on the water.
            Quaternion rot = Quaternion.Euler(0f, i * 360f / boxCount + Random.Range(-10f, 10f), 0f);
            Vector3 pos = transform.position + rot * Vector3.forward * Random.Range(10f, 25f);
            pos.y = 0f;

            RootBox rootBox = null;
            if (GameManager.Instance.GenerateRootBox(pos, out rootBox))
            {
                rootBox.AddReward(new Reward(EMonenyType.gold, gold));
            }
        }
    }

    /// <summary>
    /// Removes this boss's marker from the world map.
    /// </summary>
    public void IconDestroy()
    {
        isIconTried = true;
        if (mapIcon != null)
        {
            Destroy(mapIcon);
        }
        mapIcon = null;
        mapIconRect = null;
    }

    void CreateMapIcon()
    {
        if (UI_Manager.Instance == null || UI_Manager.Instance.ui_worldMap == null)
        {
            return;
        }
        try
        {
            mapIcon = UI_Manager.Instance.ui_worldMap.GenerateBoss();
            mapIconRect = mapIcon.GetComponent<RectTransform>();
            SetIconSprite(mapIcon);
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
        }
    }

    /// <summary>
    /// The same cleared marker WorldManager places for bosses beaten earlier.
    /// </summary>
    void CreateClearIcon()
    {
        if (!HasStatus || UI_Manager.Instance == null || UI_Manager.Instance.ui_worldMap == null)
        {
            return;
        }
        try
        {
            GameObject clearObj = UI_Manager.Instance.ui_worldMap.GenerateBossClear();
            clearObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(status.position.x, status.position.z);
            SetIconSprite(clearObj);
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
        }
    }

    void SetIconSprite(GameObject icon)
    {
        if (icon == null || !HasStatus || BossDataManager.Instance == null)
        {
            return;
        }
        BossData data = BossDataManager.Instance.GetBossData(status.bossType);
        Image image = icon.GetComponent<Image>();
        if (data != null && image != null)
        {
            image.sprite = data.bossIcon;
        }
    }
}
