/*
 * Outline image that follows a target transform. SetTarget snaps it onto the target and moves it
 * to the front of its siblings, and LateUpdate keeps it there as the target moves.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_InvenShipSlotOutline : MonoBehaviour {
    [HideInInspector]
    public new Transform transform;
    Transform target;
    Vector3 prevPos;
    Image myImage;

    void Awake() {
        transform = GetComponent<Transform>();
        myImage = GetComponent<Image>();
    }

    public void SetTarget(Transform trans) {
        target = trans;
        if(target != null) {
            prevPos = trans.position;
            transform.position = prevPos;
            transform.SetAsLastSibling();
        }
    }

    public void SetColor(Color color) {
        myImage.color = color;
    }

    private void LateUpdate() {
        if(target != null) {
            // Position is written only when the target moved since the last frame. A null target
            // leaves the outline where it is.
            if(target.position != prevPos) {
                transform.position = target.position;
            }
            prevPos = target.position;
        }
    }
}
