/*
 * Wraps the boss flower's Animator and the effects its attacks show. Turtle sets the triggers, and
 * the public parameterless methods switch the charging and beam particles, the gas warning circle
 * and the gas burst on and off.
 */
using UnityEngine;

public class TurtleFlower : MonoBehaviour
{
    public Animator anim { get; private set; }

    [SerializeField] private GameObject chargingParticleObj;
    [SerializeField] private GameObject beamParticleObj;
    [SerializeField] private ParticleSystem gasParticleBuster;
    [SerializeField] private GameObject gasSrc;
    [SerializeField] private GameObject circleWarningObj;
    public int damage;
    [SerializeField] HitContinuous myHit;

    private void Awake()
    {
        anim = GetComponent<Animator>();
    }

    /// <summary>
    /// Keeps the attached hit and every gas cloud spawned later at the same damage value.
    /// </summary>
    public void SetDamage(int dmg)
    {
        damage = dmg;
        myHit.damage = dmg;
    }

    public void SetTrigger(string str)
    {
        anim.SetTrigger(str);
    }

    /// <summary>
    /// Called from animation events on the flower's animator.
    /// </summary>
    public void ChargingOn()
    {
        chargingParticleObj.SetActive(true);
    }

    public void BeamOn()
    {
        beamParticleObj.SetActive(true);

        AudioManager.Instance.PlaySFX("turtle_solarbeam");
    }

    public void Off()
    {
        chargingParticleObj.SetActive(false);
        beamParticleObj.SetActive(false);
    }

    public void TurtleGasWarning()
    {
        circleWarningObj.SetActive(true);
    }

    /// <summary>
    /// Hides the warning, emits 40 gas particles and spawns a gas object on the ground plane under
    /// the flower. Its HitContinuous gets the stored damage and an interval of 0.7.
    /// </summary>
    public void TurtleGasParticle()
    {
        AudioManager.Instance.PlaySFX("turtle_gas");
        circleWarningObj.SetActive(false);
        gasParticleBuster.Emit(40);

        Vector3 pos = transform.position;
        pos.y = 0;
        HitContinuous gasHit = Instantiate(gasSrc, pos, Quaternion.identity).GetComponent<HitContinuous>();
        gasHit.damage = damage;
        gasHit.interval = 0.7f;
    }
}
