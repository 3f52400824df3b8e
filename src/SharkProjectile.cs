/*
 * Stages one falling shell. On enable, a warning marker fades and grows in while the model waits
 * high above. The model then falls, and on landing it turns on the splash and the damaging Hit and
 * schedules its own removal.
 */
using UnityEngine;
using DG.Tweening;

public class SharkProjectile : MonoBehaviour
{
    [SerializeField] private Transform modelTrans;
    [SerializeField] private SpriteRenderer warningSr;
    [SerializeField] private GameObject waterSplashObj;
    [SerializeField] private Hit hitObj;

    private void OnEnable()
    {
        waterSplashObj.SetActive(false);

        // The original scale and alpha are read before being zeroed, so the tweens return to the
        // authored values.
        float originScale = warningSr.transform.localScale.x;
        warningSr.transform.localScale = Vector3.zero;
        warningSr.transform.DOScale(originScale, 1.0f);

        var color = warningSr.color;
        float originAlpha = color.a;
        color.a = 0.0f;
        warningSr.color = color;
        color.a = originAlpha;
        warningSr.DOColor(color, 0.5f);
                    
        modelTrans.localPosition = new Vector3(0.0f, 250.0f, 0.0f);
        // A 1.5 s delay plus a 2 s fall puts the impact 3.5 s after enabling.
        modelTrans.DOMoveY(-2.5f, 2.0f).SetDelay(1.5f).SetEase(Ease.InQuart).OnComplete(() =>{CollierOn();});
        hitObj.gameObject.SetActive(false);
    }


    public void SetDamage(int damage)
    {
        hitObj.damage = damage;
    }
    
    private void CollierOn()
    {
        AudioManager.Instance.PlaySFX("ship_spawn");
        waterSplashObj.SetActive(true);
        hitObj.gameObject.SetActive(true);
        Destroy(gameObject, 2.0f);
        warningSr.gameObject.SetActive(false);
    }
}
