/*
 * Fires a volley in two phases from one coroutine. First it launches 3 to 6 decorative shells
 * upward from the cannons in turn. After a pause it drops the same number of damaging
 * SharkProjectile shells around the player's ship. The second phase reads the player ship from
 * GameManager and registers each shell there, and each shell's fall is timed from its own
 * OnEnable.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class SharkCannon : MonoBehaviour
{
    [SerializeField] private GameObject projectileSrc;
    [SerializeField] private GameObject hitProjectile;
    
    [SerializeField] private Transform[] cannonTrans;
    [SerializeField] private Transform smokeTrans;
    [SerializeField] private ParticleSystem smokeParticle;

    public int damage;
    
    public void Shoot()
    {
        StartCoroutine("ShootRoutine");
    }

    private IEnumerator ShootRoutine()
    {
        // One 0.4 s wait object is reused between shots in both phases.
        WaitForSeconds wait = new WaitForSeconds(0.4f);
        // The integer Range excludes its maximum, so this gives 3 to 6 shots.
        int shootCount = Random.Range(3, 7);
        int shootCannonNum = 0;

        for (int i = 0; i < shootCount; ++i)
        {
            AudioManager.Instance.PlaySFX("EXPLOSION_Recorded_03_stereo");
            var trans = cannonTrans[shootCannonNum].position;

            var projectile = Instantiate(projectileSrc, trans, Quaternion.identity);
            projectile.transform.DOMoveY(250.0f, 2.0f).OnComplete(() => { Destroy(projectile, 0.5f); });

            smokeTrans.transform.position = trans;
            smokeParticle.Emit(15);
            
            // Cycles through the cannons in order; with 3 cannons and 5 shots the order is 0, 1,
            // 2, 0, 1.
            if(++shootCannonNum >= cannonTrans.Length)
                shootCannonNum = 0;

            yield return wait;
        }

        yield return new WaitForSeconds(1.5f);
        
        if (GameManager.Instance.playerShip == null)
            yield break;

        for (int i = 0; i < shootCount; ++i)
        {
            if (GameManager.Instance.playerShip != null)
            {
                Transform trans = GameManager.Instance.playerShip.transform;
                Vector3 hitPos = trans.position;
                // The landing point falls between 15 behind and 40 ahead of the ship and up to 25
                // to either side, then is flattened to water level.
                hitPos += trans.forward * Random.Range(-15.0f, 40.0f);
                hitPos += trans.right * Random.Range(-25.0f, 25.0f);
                hitPos.y = 0.0f;

                GameObject projectile = Instantiate(hitProjectile, hitPos, Quaternion.identity);
                projectile.GetComponent<SharkProjectile>().SetDamage(damage);
                
                GameManager.Instance.AddObject(projectile);

                yield return wait;
            }
        }

        yield return null;
    }
}
