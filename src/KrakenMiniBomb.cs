/*
 * Damages the first ship it touches, shows the ink overlay and explodes its parent KrakenMini. It
 * looks for ShipBase on the collider, then on its parents, then on its children. Colliders with no
 * ship are ignored.
 */
using UnityEngine;

public class KrakenMiniBomb : MonoBehaviour
{
    public int damage;

    void OnTriggerEnter(Collider col)
    {
        ShipBase ship = col.GetComponent<ShipBase>();
        if (ship == null)
        {
            ship = col.GetComponentInParent<ShipBase>();
        }
        if (ship == null)
        {
            ship = col.GetComponentInChildren<ShipBase>();
        }
        if (ship == null)
            return;

        ship.myHealth.Hit(damage);

        if (!UI_Manager.Instance.inkObj.activeSelf)
        {
            UI_Manager.Instance.inkObj.SetActive(true);
        }
        GetComponentInParent<KrakenMini>().Explosion();
    }

}
