/*
 * Formation slot that shows its state through a marker object and a particle alpha, and records
 * the ship assigned to it. Active and InActive toggle the marker and set the alpha to 0.8 or
 * 0.152. MoveMode shows only empty slots and marks them selectable.
 */
using UnityEngine;
public class FormationPos : MonoBehaviour
{
    [SerializeField]
    private GameObject obj;

    [SerializeField]
    private ParticleSystem ps;

    /// <summary>
    /// Set by SetStatus. When it is non-null, MoveMode(true) leaves the slot hidden.
    /// </summary>
    public ShipSubController shipController { get; private set; }

    public int index;

    [SerializeField]
    private GameObject selectObj;

    [SerializeField]
    private GameObject justSelectObj;

    [HideInInspector]
    public bool isCanSelect = false;

    public void SetStatus(ShipSubController ship)
    {
        shipController = ship;
    }

    public void Active()
    {
        // The alpha is written through the main module, because the color read from ps is a copy.
        var main = ps.main;
        var psColor = ps.startColor;
        psColor.a = 0.8f;
        main.startColor = psColor;

        obj.SetActive(true);
    }

    public void InActive()
    {
        var main = ps.main;
        var psColor = ps.startColor;
        psColor.a = 0.152f;
        main.startColor = psColor;

        obj.SetActive(false);
    }

    public void SetLayer()
    {
        // Puts the slot back on the Formation layer after the ship's SetLayer, so UI_Formation's
        // ray can pick it.
        gameObject.layer = LayerMask.NameToLayer("Formation");
    }

    public void SetSelect(bool active)
    {
        selectObj.SetActive(active);
    }

    public void SetJustSelect(bool active)
    {
        justSelectObj.SetActive(active);
    }

    public void MoveMode(bool active)
    {
        // Only slots without a ship become visible and selectable. Turning MoveMode off hides
        // every slot.
        if (active)
        {
            if (shipController != null)
                return;

            obj.SetActive(true);
            isCanSelect = true;
        }
        else
        {
            obj.SetActive(false);
            isCanSelect = false;
        }
    }

}
