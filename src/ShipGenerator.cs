/*
 * Creates the player, enemy and sub ships from inspector prefabs. Each spawn also creates a
 * particle prefab at the same point, turned -90 degrees on X and scaled five times. The components
 * found on the new objects are handed back to the caller.
 */
using UnityEngine;

public class ShipGenerator : MonoBehaviour
{
    public static ShipGenerator Instance;
    [SerializeField]
    private GameObject playerShip;
    [SerializeField]
    private GameObject enemyShip;
    [SerializeField]
    private GameObject subShip;
    [SerializeField]
    private GameObject particleSrc;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Both out values come from GetComponent on the new object. Either is null if the prefab lacks
    /// that component, so callers check before use.
    /// </summary>
    public void SpawnMain(Vector3 pos, Quaternion rot, out ShipBase ship, out ShipController shipController)
    {
        GameObject go = Instantiate(playerShip, pos, rot);
        ship = go.GetComponent<ShipBase>();
        shipController = go.GetComponent<ShipController>();

        // The particle is a separate scene object, not parented to the ship. It stays where it
        // spawned even when the ship moves.
        GameObject particleObj = Instantiate(particleSrc, pos, Quaternion.Euler(-90f, 0f, 0f));
        particleObj.transform.localScale = Vector3.one * 5f;
    }

    public void SpawnEnemy(Vector3 pos, Quaternion rot, out ShipBase ship)
    {
        GameObject go = Instantiate(enemyShip, pos, rot);
        ship = go.GetComponent<ShipBase>();

        GameObject particleObj = Instantiate(particleSrc, pos, Quaternion.Euler(-90f, 0f, 0f));
        particleObj.transform.localScale = Vector3.one * 5f;
    }

    public ShipSubController SpawnSubShip(Vector3 pos, Quaternion rot, ShipBase followTarget, Vector3 offsetPos)
    {
        GameObject go = Instantiate(subShip, pos, rot);
        ShipSubController ctrl = go.GetComponent<ShipSubController>();
        // SetTarget runs before the controller is returned, so the sub ship is already bound to
        // its leader and its offset when the caller receives it.
        ctrl.SetTarget(followTarget, offsetPos);

        GameObject particleObj = Instantiate(particleSrc, pos, Quaternion.Euler(-90f, 0f, 0f));
        particleObj.transform.localScale = Vector3.one * 5f;

        return ctrl;
    }
}
