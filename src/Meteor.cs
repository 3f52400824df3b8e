/*
 * Animates one falling meteor and applies its impact. Awake hides the meteor body, the water
 * splash and the warning marker. StartFallingDown runs a coroutine that waits a delay, grows the
 * warning marker, and moves the meteor body from its authored offset to the object's own origin.
 * It then stops the trail, hits the assigned Health if one was given, plays the impact effects and
 * destroys the object. SetHealth and damage are read only after the fall, so they can be set any
 * time before it ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Meteor : MonoBehaviour
{
    [HideInInspector]
    public Transform transform;
    [SerializeField]
    private Transform meteorTrans;
    [SerializeField]
    private ParticleSystem myParticle;
    [SerializeField]
    private GameObject exploParticleObj; // boom.
    [SerializeField]
    private GameObject waterSplashParticleObj; // water boom.

    [SerializeField]
    private float durationTime = 3f;
    [SerializeField]
    private Transform warnTrans;

    private void Awake() 
    {
        transform = GetComponent<Transform>();

        meteorTrans.gameObject.SetActive(false);
        if (waterSplashParticleObj)
        {
            waterSplashParticleObj.SetActive(false);
        }

        if(warnTrans != null)
        {
            warnTrans.gameObject.SetActive(false);
        }
    }

    private void LateUpdate()
    {
        // Resets the world rotation every frame after other updates, so a meteor parented to a
        // turning target keeps its fall direction and warning marker unrotated.
        transform.rotation = Quaternion.identity;
    }

    public void SetHealth(Health enemyHealth)
    {
        selectedEnemyHealth = enemyHealth;
    }

    public void StartFallingDown(float delay)
    {
        StartCoroutine(FallingDown(delay));
    }

    IEnumerator FallingDown(float delay)
    {
        yield return new WaitForSeconds(delay);

        AudioManager.Instance.PlaySFX("skill_windblast");

        // 경고 범위 오브젝트
        if (warnTrans != null)
        {
            warnTrans.gameObject.SetActive(true);

            warnTrans.localScale = Vector3.zero;
            warnTrans.DOScale(1f, 0.6f);
        }

        meteorTrans.gameObject.SetActive(true);

        Vector3 startLocalPos = meteorTrans.localPosition;
        float totalTime = 0;

        while (true)
        {
            totalTime += Time.deltaTime;
            float nParam = totalTime / durationTime;

            // Vector3.Lerp clamps its factor, so an overshooting nParam on the last frame still
            // lands exactly on the local origin; with the default 3 s at 60 fps the fall takes
            // about 180 frames.
            Vector3 calcPosition = Vector3.Lerp(startLocalPos, Vector3.zero, nParam);
            meteorTrans.localPosition = calcPosition;

            if (nParam >= 1)
            {
                break;
            }

            yield return null;
        }

        if (warnTrans != null)
        {
            warnTrans.gameObject.SetActive(false);
        }


        myParticle.Stop(true);

        // 데미지.
        if (selectedEnemyHealth != null)
        {
            selectedEnemyHealth.Hit(damage);
            CameraShakeManager.Instance.CameraShake(.2f, 1f, true);
        }

        // destroy.
        if (waterSplashParticleObj)
        {
            waterSplashParticleObj.SetActive(true);
        }
        if (exploParticleObj != null)
        {
            exploParticleObj.SetActive(true);
            // With an explosion present the object lingers 2 s in total before it is destroyed,
            // otherwise 1 s.
            yield return new WaitForSeconds(1f);
        }

        yield return new WaitForSeconds(1f);

        Destroy(gameObject);
    }

    public int damage;
    private Health selectedEnemyHealth;
}
