/*
 * Fires arcing seed projectiles at the player from one small flower. Update counts a 4 s cooldown,
 * and the Start coroutine watches the player. When the flower is ready and the player is close and
 * in front, it plays the attack animation, picks a target point and puts a ground warning there.
 * SeedFire then launches the projectile at that point, takes the warning back and restarts the
 * cooldown, which lets the coroutine aim again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class TurtleSmallFlower : MonoBehaviour
{
    private Animator anim;
    private float coolTime = 4;
    public int damage;
    [SerializeField] private GameObject projectileSrc;
    [SerializeField] private Transform warningObj;
    private Vector3 endPos;

    /// <summary>
    /// Set by the cooldown in Update and cleared by SeedFire; while it is true, the timer does not
    /// advance.
    /// </summary>
    private bool isFireReady;
    private float totalTime;
    const float limitRange = 50;

    private void Awake()
    {
        anim = GetComponent<Animator>();
        warningObj.gameObject.SetActive(false);
    }

    public void FireTrigger()
    {
    }

    public void SeedFire()
    {
        // The seed flies from the flower to the endPos chosen in Start, with SetMaxHeightTime 0.4
        // and SetMaxHeight 12. The warning goes back under the flower and is hidden.
        Barrel seed = Instantiate(projectileSrc, transform.position, Quaternion.identity).GetComponent<Barrel>();
        warningObj.parent = transform;
        warningObj.gameObject.SetActive(false);

        seed.isDestroy = true;
        seed.SetMaxHeightTime(0.4f);
        seed.SetMaxHeight(12);
        seed.damage = damage;
        seed.Fire(transform.position, endPos);
        isFireReady = false;
    }

    private void Update()
    {
        if (isFireReady == false)
        {
            totalTime += Time.deltaTime;
            if(totalTime >= coolTime)
            {
                // Subtracting instead of zeroing keeps the overshoot, so the next cooldown starts
                // from it.
                totalTime -= coolTime;
                isFireReady = true;
            }
        }
    }

    private IEnumerator Start()
    {
        WaitForEndOfFrame wait = new WaitForEndOfFrame();

        // Waits for GameManager before reading the player, and a missing player ship is polled
        // each frame.
        yield return new WaitUntil(() => { return GameManager.Instance != null; });
        ShipBase playerShip = GameManager.Instance.playerShip;

        while (true)
        {
            if (playerShip == null)
            {
                playerShip = GameManager.Instance.playerShip;
                yield return null;
            }
            else
            {
                Vector3 dir = playerShip.transform.position - transform.position;
                float sqrDistance = dir.sqrMagnitude;

                // The range check uses squared distance, so 50 units becomes 2500.
                if (sqrDistance < limitRange * limitRange)
                {
                    dir.y = 0;
                    dir.Normalize();
                    // The flower's up axis is its aim, and the player must be within 25 degrees of
                    // it in the horizontal plane.
                    Vector3 forward = transform.up;
                    forward.y = 0;

                    if (Vector3.Angle(forward.normalized, dir) > 25.0f)
                    {
                        yield return null;
                        continue;
                    }

                    if (isFireReady == true)
                    {
                        anim.SetTrigger("Attack");

                        Vector3 appearPos = playerShip.transform.position;
                        // Half the time the target leads the player by 2.5 s of its current
                        // velocity; a velocity of (10,0,0) puts the target 25 units ahead.
                        if (Random.value <= 0.5f)
                        {
                            appearPos += playerShip.rigidbody.velocity * 2.5f;
                        }

                        endPos = appearPos;

                        warningObj.gameObject.SetActive(true);
                        // The warning is unparented so it stays at the target while the flower
                        // moves, and it is laid flat just above the surface.
                        warningObj.parent = null;
                        warningObj.position = endPos + new Vector3(0, 0.05f, 0);
                        warningObj.transform.position = appearPos + new Vector3(0, 0.1f, 0);
                        warningObj.rotation = Quaternion.Euler(90, 0, 0);
                        // Holds off further aiming until SeedFire clears isFireReady.
                        yield return new WaitUntil(() => isFireReady == false);
                    }
                }

                yield return wait;
            }
        }
    }
}
