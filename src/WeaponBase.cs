/*
 * Base for ship weapons, holding the owning ship, the current target, the ship state and the layer
 * side. SetTarget stores the target and then calls AfterSetTarget. SetState stores the state and
 * calls FollowMode or CombatMode, and other states get no hook. Subclasses override Fire, SetLayer
 * and IsTargetPosible, which by default rejects every target.
 */
using UnityEngine;

public class WeaponBase : MonoBehaviour
{
    [HideInInspector]
    public Transform transform;

    [SerializeField]
    protected Transform modelTrans;
    [SerializeField]
    protected Transform fireTrans;
    [SerializeField]
    protected Health targetEnemy;
    public ShipBase myShip;

    protected ShipState state;

    public bool isPause = false;

    protected ELayerType myType;

    public Health Target {
        get {
            return targetEnemy;
        }
    }

    protected virtual void Awake()
    {
        transform = GetComponent<Transform>();
        // Overwrites any Inspector value with the direct child named Model, or null if there is
        // none. Subclasses that override Awake must call base.Awake.
        modelTrans = transform.Find("Model");
    }

    public virtual void SetLayer(ELayerType type) {
        switch (type)
        {
            case ELayerType.Enemy:
                gameObject.layer = LayerMask.NameToLayer("Enemy");
                break;
            case ELayerType.Player:
                gameObject.layer = LayerMask.NameToLayer("Player");
                break;
        }

        myType = type;
    }

    public virtual void Fire() {

    }

    public void SetTarget(Health target) {
        targetEnemy = target; 

        AfterSetTarget();
    }

    public void SetState(ShipState state) {

        this.state = state;

        switch (this.state) {
            case ShipState.Follow:
                FollowMode();
                break;
            case ShipState.Combat:
                CombatMode();
                break;
        }
    }

    protected virtual void CombatMode() {

    }

    protected virtual void FollowMode() {

    }

    protected virtual void AfterSetTarget() {

    }

    public virtual bool IsTargetPosible(Transform target) {
        return false;
    }
}
