/*
 * Holds a public reference to a model Transform and has no behaviour.
 */
using UnityEngine;

public class ChestBird : MonoBehaviour
{
    public Transform modelTrans;
}
