/*
 * Fires a harpoon automatically at the current target and holds both ships together until the
 * hooked ship dies, disappears or 8 seconds pass. LookAtTarget is a per-frame timer that calls
 * Fire after 4 seconds with the target ahead and within 30 units, and it pauses while isConnecting
 * is set. Fire detaches the harpoon and starts three coroutines: Shoot flies it to the target and
 * shakes the target's model, LineRender draws the rope each frame, and WaitTargetDie hands over to
 * ReturnHarpoon. ReturnHarpoon reels the harpoon back, clears the rope, reattaches it and frees
 * this ship, while DieAction cleans up if this ship is destroyed first.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;


public class Harpoon : WeaponBase
{
    [SerializeField]
    Transform lineStartPos;
    [SerializeField]
    Transform harpoonTrans;
    
    LineRenderer lineRenderer;
    /// <summary>
    /// Seconds of qualifying aim that LookAtTarget needs before each Fire; delayTotalTime holds the
    /// progress toward it.
    /// </summary>
    float delay = 4f;
    bool isConnecting = false;
    float delayTotalTime = 0f;
    // The ship on the line; targetEnemy may move on to a nearer ship while it is held.
    Health hookedEnemy;
    
    protected override void Awake()
    {
        base.Awake();
        lineRenderer = GetComponent<LineRenderer>();
    }

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(LookAtTarget());
        myShip.beforeDestroyAction += DieAction;
    }

    public override bool IsTargetPosible(Transform target)
    {
        bool result = false;

        Vector3 dir = target.position - transform.position;
        Vector3 fw = transform.forward;
        fw.y = 0;
        fw.Normalize();

        dir.y = 0;

        // Allows 20 degrees either side of the flat forward axis and ignores height, so a target
        // 30 degrees off is rejected.
        if(Vector3.Angle(fw, dir.normalized) < 20) {
            result = true;
        }

        return result;
    }

    void DieAction() {
        // Runs from the ship's beforeDestroyAction, so the hooked ship is released and the
        // harpoon, which is unparented while fired, goes with this ship.
        if (hookedEnemy != null && hookedEnemy.myShip != null)
        {
            hookedEnemy.myShip.SetHolding(false);
        }
        

        if(harpoonTrans != null) {
            Destroy(harpoonTrans.gameObject);
        }


    }

    public override void Fire()
    {
        // Set first so LookAtTarget stops counting and cannot fire again while the rope is out;
        // ReturnHarpoon clears it.
        isConnecting = true;
        hookedEnemy = targetEnemy;
        if (targetEnemy.myShip != null) {
            targetEnemy.myShip.SetHolding(true);
        }
        
        myShip.SetHolding(true);

        // Unparented so the harpoon moves in world space instead of with the turret; ReturnHarpoon
        // parents it back under lineStartPos.
        harpoonTrans.SetParent(null);
        StartCoroutine(Shoot());
        // Started by name because ReturnHarpoon stops it by name, which only works for coroutines
        // started this way.
        StartCoroutine("LineRender");
        StartCoroutine(WaitTargetDie());
    }

    /// <summary>
    /// Waits for the hooked ship to die, vanish or time out, then starts the reel-back in every case.
    /// </summary>
    IEnumerator WaitTargetDie() {

        WaitForEndOfFrame wait = new WaitForEndOfFrame();
        float totalTime = 0;

        while (true)
        {
            totalTime += Time.deltaTime;

            if(hookedEnemy == null) {
                break;
            }
            else if(hookedEnemy.myShip != null && hookedEnemy.myShip.IsDie) {
                break;
            }
            else if (totalTime >= 8f) {

                // Only the timeout path releases the hooked ship here; the death and null paths go
                // straight to the reel-back.
                if (hookedEnemy == null)
                {
                    break;
                }
                else if (hookedEnemy.myShip != null)
                {
                    hookedEnemy.myShip.SetHolding(false);
                    break;
                }

                break;
            }
            
            yield return wait;
        }

        StartCoroutine(ReturnHarpoon());
    }

    IEnumerator ReturnHarpoon()
    {
        if(harpoonTrans == null) {
            yield break;
        }

        WaitForEndOfFrame wait = new WaitForEndOfFrame();
        float totalTime = 0;
        float speed = 40;
        Vector3 startPos = harpoonTrans.position;
        // The harpoon's distance back to lineStartPos at speed 40; e.g. 20 units take 0.5 seconds.
        float duration  = (lineStartPos.position - startPos).magnitude / speed;

        while (true) {

            if (harpoonTrans == null) {
                break;
            }

            totalTime += Time.deltaTime;

            float ratio = Mathf.Clamp01(totalTime / duration);

            Vector3 fw = lineStartPos.transform.position - harpoonTrans.position;
            fw.y = 0;
            fw.Normalize();
            
            // Faces away from the launcher, keeping the outward heading while the harpoon is
            // pulled back.
            harpoonTrans.forward = -fw;
            harpoonTrans.position = Vector3.Lerp(startPos, lineStartPos.position, ratio);

            if (ratio >= 1f) {
                break;
            }

            

            yield return wait;
        }

        isConnecting = false;
        // Both rope ends get the same point, so the line has zero length until the next shot.
        lineRenderer.SetPosition(0, Vector3.zero);
        lineRenderer.SetPosition(1, Vector3.zero);

        if (harpoonTrans != null)
        {
            harpoonTrans.SetParent(lineStartPos);
        }

        myShip.SetHolding(false);

        // LineRender loops forever, so without this stop it would keep drawing the rope to the
        // docked harpoon.
        StopCoroutine("LineRender");
        
    }

    IEnumerator Shoot() {
        

        WaitForEndOfFrame wait = new WaitForEndOfFrame();
        float totalTime = 0;
        float speed = 80;
        Vector3 startPos = harpoonTrans.position;
        // Flight time is fixed from the starting distance at speed 80, e.g. 40 units take 0.5
        // seconds. The end point is recomputed each frame, so a moving target is still reached at
        // that time.
        float duration = (targetEnemy.transform.position - harpoonTrans.position).magnitude / speed;

        while (true) {

            if(targetEnemy == null) {
                break;
            }

            totalTime += Time.deltaTime;

            float ratio = Mathf.Clamp01(totalTime / duration);

            Vector3 dir = targetEnemy.transform.position - harpoonTrans.position;
            dir.y = 0;
            dir.Normalize();

            // Lands 4 units short of the target's centre on the approach side, at height 0.3.
            Vector3 targetPosition = targetEnemy.transform.position - dir * 4f;
            targetPosition.y = 0.3f;

            harpoonTrans.forward = dir;
            harpoonTrans.position = Vector3.Lerp(startPos, targetPosition, ratio);

            if(ratio >= 1f) {
                break;
            }

            yield return wait;
        }

        if (targetEnemy != null && targetEnemy.myShip != null) {
            StartCoroutine(TargetShake(targetEnemy.myShip.modelTrans));
        }
        
    }

    /// <summary>
    /// Each step tweens the model's local x and z to random offsets within 0.3 and keeps y. At the
    /// end the model goes back to (0, localY, 0).
    /// </summary>
    IEnumerator TargetShake(Transform target) {

        float totalTime = 0f;
        float duration = 0.16f;
        float strength = 0.3f;
        int numShakes = 20;
        float localY = target.localPosition.y;
        float interval = duration / numShakes;
        WaitForSeconds wait = new WaitForSeconds(interval);

        while (true) {

            if (target == null) {
                break;
            }

            // Each loop adds one frame's deltaTime, and the 0.16 / 20 = 0.008 second interval is
            // shorter than a frame. At 60 frames per second the shake therefore runs about 9 or 10
            // steps, not 20.
            totalTime += Time.deltaTime;

            if (totalTime >= duration) {
                break;
            }

            Vector3 destination = new Vector3(Random.Range(-strength, strength), localY, Random.Range(-strength, strength));
            target.DOLocalMove(destination, interval);

            yield return wait;
        }

        if(target != null) {
            target.localPosition = new Vector3(0, localY, 0);
        }
    }

    IEnumerator LineRender() {
        while (true) {

            if(lineRenderer != null) {

                if (lineStartPos) {
                    lineRenderer.SetPosition(0, lineStartPos.position);
                }
                
                if(harpoonTrans != null) {
                    lineRenderer.SetPosition(1, harpoonTrans.position);
                }
            }

            // Updates both ends every frame until ReturnHarpoon stops it.
            yield return null;
        }
    }

    /// <summary>
    /// Despite its name it does not turn the weapon; it only times auto-fire.
    /// </summary>
    IEnumerator LookAtTarget() {

        while (true)
        {
            if (targetEnemy == null)
            {
                yield return null;
                continue;
            }

            if (isConnecting)
            {
                yield return null;
                continue;
            }

            Vector3 dir = targetEnemy.transform.position - transform.position;
            // Distance is taken before y is zeroed, so height counts toward the 30-unit limit.
            float distance = dir.magnitude;

            dir.y = 0;
            dir.Normalize();

            Vector3 fw = transform.forward;
            fw.y = 0;
            fw.Normalize();

            float cosValue = Mathf.Clamp(Vector3.Dot(fw, dir), -1f, 1f);

            // A negative cosine means the target is behind. The timer keeps its value instead of
            // resetting.
            if (cosValue < 0f)
            {
                yield return null;
                continue;
            }

            if (distance > 30)
            {
                yield return null;
                continue;
            }

            delayTotalTime += Time.deltaTime;

            if (delayTotalTime >= delay)
            {
                // Subtracting keeps the overshoot, e.g. 4.01 seconds leaves 0.01 toward the next
                // shot.
                delayTotalTime -= delay;
                Fire();
            }

            yield return null;
        }

    }

    



}
