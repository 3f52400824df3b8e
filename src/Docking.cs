/*
 * Runs an island's docking trigger. The first contact by a ship clears the player's saved
 * destination if it is this island, then opens the enter-island popup, whose callback turns
 * docking off. Island creates this component, sets myIsland and switches it on or off through
 * DockingActive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class Docking : MonoBehaviour
{
    public ParticleSystem bubbleParticle;

    [HideInInspector]
    public Collider collider;
    /// <summary>
    /// Counts, for each ship, how many of its colliders are inside the trigger. A ship with two
    /// colliders entering counts 1 and then 2, and only the step to 1 calls InIsland, so the popup
    /// opens once per arrival.
    /// </summary>
    private Dictionary<ShipController, int> overlapCheck = new Dictionary<ShipController, int>();
    [HideInInspector]
    public Island myIsland;

    private void Awake()
    {
        collider = GetComponent<Collider>();
    }

    private void OnTriggerEnter(Collider other)
    {
        // Entries are ignored while the game already reports being on an island, and nothing is
        // counted for them.
        if (GameManager.Instance.IsInIsland)
            return;

        ShipController shipController = other.GetComponentInParent<ShipController>();

        if (shipController != null)
        {
            if (!overlapCheck.ContainsKey(shipController))
            {
                overlapCheck.Add(shipController, 1);
                InIsland();
            }
            else
            {
                var cnt = overlapCheck[shipController];
                cnt++;
                overlapCheck[shipController] = cnt;
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        ShipController shipController = other.GetComponentInParent<ShipController>();

        if (shipController != null)
        {

            if (overlapCheck.ContainsKey(shipController))
            {
                var cnt = overlapCheck[shipController];
                cnt--;
                overlapCheck[shipController] = cnt;
                // When a ship's count falls to zero the whole dictionary is emptied, not just that
                // ship's entry, so the next contact by any ship opens the popup again.
                if (cnt <= 0)
                {
                    overlapCheck.Clear();
                }
            }
        }
    }

    public void OverlapCheckClear()
    {
        overlapCheck.Clear();
    }

    public void DockingActive(bool active)
    {
        if (active == false)
        {
            if(bubbleParticle)
                bubbleParticle.Stop();

            if (collider)
                collider.enabled = false;
        }
        else
        {
            if(collider)
                collider.enabled = true;
            // Particles start one frame after the collider is re-enabled, through ParticleOn;
            // turning docking off stops them and disables the collider at once.
            StartCoroutine(ParticleOn());
        }
    }

    IEnumerator ParticleOn()
    {
        yield return null;
        if (bubbleParticle)
            bubbleParticle.Play();
    }

    private void InIsland()
    {
        if (myIsland.status.islandId == PlayerInfo.Instance.myData.destinationIslandId)
        {
            PlayerInfo.Instance.myData.destinationIslandId = -1;
            GameManager.Instance.playerShipController.SetDestination(null);
            GameManager.Instance.worldManager.RefreshDestination(null);
            PlayerInfo.Instance.SaveData();
        }
        UI_Manager.Instance.ui_enterIslandPopup.gameObject.SetActive(true);
        UI_Manager.Instance.ui_enterIslandPopup.SetDock(this, () =>
        {
            DockingActive(false);
        });
    }
}
