/*
 * Tracks a ship's hit points and a separate shield pool, and fires UnityEvents: hpSetAction on
 * every set, afterHitAction or dieAction after a hit, and healAction after a heal. A hit damages
 * either the shield or HP, never both, and HP is kept between 0 and the maximum.
 */
using UnityEngine;
using UnityEngine.Events;

public class Health : MonoBehaviour
{
    public ShipBase myShip;

    private UnityEvent dieAction = new UnityEvent();
    private UnityEvent afterHitAction = new UnityEvent();
    private UnityEvent healAction = new UnityEvent();
    private UnityEvent hpSetAction = new UnityEvent();

    private int healthPoint = 100;
    private int healthPointMax = 100;

    private int shieldEnergy = 0;

    public float HpRatio { get { return ((float)healthPoint / healthPointMax); } }
    public int HP { get { return healthPoint; } }
    public int HP_MAX { get { return healthPointMax; } }
    public int SHIELD_ENERGY { get { return shieldEnergy; } }

    private void Awake()
    {
        myShip = GetComponent<ShipBase>();
    }

    public void SetHealthPoint(int health)
    {
        // Sets current and maximum together; for example, 250 gives 250 out of 250.
        healthPoint = healthPointMax = health;
        hpSetAction?.Invoke();
    }

    public void SetFullHp() 
    {
        healthPoint = HP_MAX;
        hpSetAction?.Invoke();
    }

    public void SetHealthPoint(int health, int maxHealth)
    {
        healthPoint = health;
        healthPointMax = maxHealth;
        hpSetAction?.Invoke();
    }

    public void AddShieldEnergy(int energyValue)
    {
        this.shieldEnergy += energyValue;
    }

    public void RemoveShield()
    {
        shieldEnergy = 0;
    }

    public void AddDieAction(UnityAction ac)
    {
        // Removing first keeps the same listener from being registered twice, so it runs once per
        // death. The other Add methods do not do this.
        dieAction.RemoveListener(ac);
        dieAction.AddListener(ac);
    }

    public void AddHitAction(UnityAction ac)
    {
        afterHitAction.AddListener(ac);
    }

    public void RemoveHitAction(UnityAction ac)
    {
        afterHitAction.RemoveListener(ac);
    }

    public void AddHealAction(UnityAction ac)
    {
        healAction.AddListener(ac);
    }

    public void AddHpSetAction(UnityAction ac)
    {
        hpSetAction.AddListener(ac);
    }

    public void Hit(int damage)
    {
        // Any positive shield takes the full hit even if damage exceeds it; the surplus does not
        // reach HP, and the shield stops at 0.
        if (shieldEnergy > 0)
        {
            shieldEnergy = Mathf.Max(0, shieldEnergy - damage);
        }
        else
        {
            // For example, HP 30 hit for 45 drops to 0, and the die listeners run instead of the
            // hit listeners.
            healthPoint -= damage;
            healthPoint = Mathf.Max(0, healthPoint);
        }

        AudioManager.Instance.PlaySFX("ship_hit");
        if (healthPoint <= 0)
        {
            if (dieAction != null)
                dieAction?.Invoke();
        }
        else
        {
            if (afterHitAction != null)
                afterHitAction?.Invoke();
        }
    }

    public void Heal(int heal)
    {
        // Heals on a dead ship are ignored; when no ShipBase was found, the heal always applies.
        if (myShip != null)
        {
            if (myShip.IsDie)
                return;
        }
        healthPoint = healthPoint + heal;
        // Capped at the maximum: HP 90 of 100 healed by 25 ends at 100.
        healthPoint = healthPoint >= healthPointMax ? healthPointMax : healthPoint;

        if (healAction != null)
            healAction?.Invoke();
    }
}
