/*
 * Rams into a ship once. On its first trigger contact it finds the ShipBase on the collider or a
 * parent, shakes the camera, spawns a pooled explosion, deals myShip.Damage to that ship and
 * destroys its own ship. It accepts any target, and SetLayer puts it on a projectile layer rather
 * than a ship layer.
 */
using UnityEngine;

public class SucideBomb : WeaponBase
{
    bool isCollision = false;

    public override bool IsTargetPosible(Transform target)
    {
        return true;
    }

    public override void SetLayer(ELayerType type)
    {
        switch (type)
        {
            case ELayerType.Enemy:
                gameObject.layer = LayerMask.NameToLayer("EnemyProjectile");
                break;
            case ELayerType.Player:
                gameObject.layer = LayerMask.NameToLayer("PlayerProjectile");
                break;
        }

        myType = type;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (isCollision)
        {
            return;
        }

        // Names the collider's root object, which exists even for a collider with no parent.
        Debug.Log(other.gameObject.transform.root.gameObject.name);
        var ship = other.gameObject.GetComponent<ShipBase>();

        if(ship == null) {
            ship = other.GetComponentInParent<ShipBase>();
        }

        // Set before the damage, so any later trigger contact does nothing, including one from
        // another collider.
        isCollision = true;

        CameraShakeManager.Instance.CameraShakeRotate(0.5f, 0.3f, true);

        GameObject obj = null;
        if(ObjectPoolManager.TryGetNextObject("SucideBoom", transform.position + Vector3.up * 1f, Quaternion.identity, out obj)) {
            obj.transform.localScale = Vector3.one * 2f;
        }

        ship.myHealth.Hit(myShip.Damage);
        Debug.Log(ship.gameObject.name);
        myShip.ShipDestroy(false);
    }
}
