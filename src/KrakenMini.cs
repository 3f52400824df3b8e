/*
 * Runs a small kraken that surfaces and chases the player ship with physics forces. It explodes on
 * death or when its child KrakenMiniBomb touches a ship. OnEnable raises the model and restarts
 * the chase. Die shakes the model for 1.5 seconds before Explosion, which turns off all cached
 * colliders, hides the model and destroys the object 3 seconds later.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KrakenMini : MonoBehaviour
{
    [HideInInspector]
    public Rigidbody rigidbody;

    [HideInInspector]
    public Transform transform;

    [SerializeField]
    Transform modelTrans;

    [SerializeField]
    GameObject splashPaticleObj;
    [SerializeField]
    GameObject explosionParticleObj;

    Collider[] allColliders;

    int damage;

    bool isDie = false;
    public float acceleration;
    private void Awake()
    {
        transform = GetComponent<Transform>();
        rigidbody = GetComponent<Rigidbody>();
        GetComponent<Health>().AddDieAction(Die);

        allColliders = GetComponentsInChildren<Collider>();

        // A main ship level of 1 reads row 0, and level 0 or below is clamped to row 0 too. So the
        // chase acceleration follows the player's ship level row.
        var level = (int)PlayerInfo.Instance.myData.mainShipLevel;
        level = Mathf.Clamp(level - 1, 0, 999);
        acceleration = ShipDataManager.Instance.mainShipData.dataArray[level].Acceleration;
    }
    public void SetDamage(int dmg)
    {
        damage = dmg;
        // The bomb child does the actual damage, so the value is passed straight into it.
        GetComponentInChildren<KrakenMiniBomb>().damage = damage;
    }

    void Die()
    {
        if(isDie)
            return;
        isDie = true;

        // Stopping by name works only because OnEnable starts the coroutine with the same string.
        StopCoroutine("MoveToPlayer");
        
        rigidbody.velocity = Vector3.zero;

        modelTrans.DOShakePosition(1.5f, 0.4f, 50, 90f, false, true).OnComplete(() =>
        {
            Explosion();
        });
    }

    private void OnEnable()
    {
        // The model starts 5 below its parent, and DOMoveY brings its world height to 0 over 0.3
        // seconds.
        modelTrans.localPosition = new Vector3(0, -5, 0);
        modelTrans.DOMoveY(0f, 0.3f);
        StopCoroutine("MoveToPlayer");
        StartCoroutine("MoveToPlayer");
    }

    IEnumerator MoveToPlayer()
    {
        // For the first 1.5 seconds the mini does not move, and the splash object stays visible.
        yield return new WaitForSeconds(1.5f);

        splashPaticleObj.SetActive(false);

        WaitForFixedUpdate wait = new WaitForFixedUpdate();

        while (true)
        {
            if(GameManager.Instance.playerShip == null)
            {
                yield return null;
                continue;
            }

            rigidbody.AddForce(transform.forward * acceleration, ForceMode.Acceleration);

            var dir = GameManager.Instance.playerShip.transform.position - transform.position;

            // The direction keeps its vertical part. Because the lerp at 2 per second turns the
            // head gradually, the forward force acts along the old heading while the body turns.
            transform.forward = Vector3.Lerp(transform.forward, dir.normalized, Time.fixedDeltaTime * 2f);
            yield return wait;
        }
    }

    public void Explosion()
    {
        explosionParticleObj.SetActive(true);
        foreach (Collider c in allColliders)
        {
            // Turning off every collider cached in Awake stops further contacts during the 3
            // seconds the explosion particle stays.
            c.enabled = false;
        }

        modelTrans.gameObject.SetActive(false);
        Destroy(gameObject, 3f);
    }

}
