/*
 * Toxic cloud left where a barrel lands: Barrel.GenerateGas spawns it and sets its layer and
 * damage, and it destroys itself 12 seconds after Awake. Each Health that enters the trigger gets
 * its own timer, and Update deals damage and shows a number each time that timer fills a full
 * second, so the first tick comes one second after entry.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class BarrelGas : MonoBehaviour
{
    private int enemyProjectileLayer;
	private int playerProjectileLayer;

	/// <summary>
    /// Barrel.cs의 GenerateGas()에서 설정되는 데미지
    /// </summary>
    public int damage;

    /// <summary>
    /// Maps each Health inside the cloud to the seconds gathered toward its next tick; entry adds
    /// it at zero and exit removes it.
    /// </summary>
    private Dictionary<Health, float> shipDic = new Dictionary<Health, float>();
    private const float intervalDamage = 1f;

    private void Awake()
    {
        enemyProjectileLayer =  LayerMask.NameToLayer("EnemyProjectile");
		playerProjectileLayer =  LayerMask.NameToLayer("PlayerProjectile");
        Invoke("SelfDestroy", 12f);
    }

    void SelfDestroy()
    {
        Destroy(gameObject);
    }

	public void SetLayer(ELayerType layerType)
	{
		switch(layerType)
		{
		case ELayerType.Enemy:
			gameObject.layer = enemyProjectileLayer;
			break;
		case ELayerType.Player:
			gameObject.layer = playerProjectileLayer;
			break;
		}
	}
    public void SetLayer(int layer)
    {
        gameObject.layer = layer;
    }

    void Update()
    {
        // Loops over a copy of the keys because the dictionary values are written inside the loop.
        foreach(var ship in shipDic.Keys.ToList())
        {
            if (ship != null)
            {
                shipDic[ship] += Time.deltaTime;
                if (shipDic[ship] >= intervalDamage)
                {
                    // Subtracting keeps the surplus, so a 1.02 s total ticks and leaves 0.02 s
                    // toward the next one.
                    shipDic[ship] -= intervalDamage;

                    ship.Hit(damage);
                    UI_Manager.Instance.DamageUIGenerate(EDamageType.NORMAL, ship.transform.position, damage);
                }
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        Health sHealth = other.GetComponentInParent<Health>();
        if (sHealth != null && !shipDic.ContainsKey(sHealth))
        {
            shipDic.Add(sHealth, 0f);
        }
    }
    void OnTriggerExit(Collider other)
    {
        Health sHealth = other.GetComponentInParent<Health>();
        if (sHealth != null && shipDic.ContainsKey(sHealth))
        {
            shipDic.Remove(sHealth);
        }
    }
}
