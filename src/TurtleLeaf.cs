/*
 * Drives one leaf of the turtle. Attack plays the swipe animation and shows an optional warning.
 * AttackOn hides the warning, shows the splash and enables the hit collider, while ColliderOff and
 * AttackObjectOff end the hit and the effect.
 */
using UnityEngine;

public class TurtleLeaf : MonoBehaviour
{
    Animator anim;
    [SerializeField] private GameObject particleObj;
    [SerializeField] private new Collider collider;
    GameObject warningObj;
    [SerializeField] Hit myHit;

    [ContextMenu("get")]
    private void Awake()
    {
        collider = GetComponent<Collider>();
        anim = GetComponent<Animator>();
        // The splash object and its collider are found by the child name WaterSplash03, which must
        // exist. The warning child is optional, so every use checks it first.
        particleObj = transform.Find("WaterSplash03").gameObject;
        collider = transform.Find("WaterSplash03").gameObject.GetComponent<Collider>();
        warningObj = transform.Find("warning")?.gameObject;

        particleObj.SetActive(false);

        if (warningObj)
            warningObj.SetActive(false);
    }

    public void Attack()
    {
        anim.SetTrigger("Attack");
        if (warningObj)
            warningObj.SetActive(true);
    }

    public void SetDamage(int dmg)
    {
        myHit.damage = dmg;
    }

    public void AttackOn()
    {
        AudioManager.Instance.PlaySFX("boss_swipe");

        if (warningObj)
            warningObj.SetActive(false);

        particleObj.SetActive(true);

        // The collider is only switched on here and off in ColliderOff, which limits the hit to
        // the time between the two calls.
        if (collider.enabled == false)
            collider.enabled = true;
    }

    public void ColliderOff()
    {
        if (collider.enabled == true)
            collider.enabled = false;
    }

    public void AttackObjectOff()
    {
        particleObj.SetActive(false);
    }
}
