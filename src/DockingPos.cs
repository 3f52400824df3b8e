/*
 * Empty marker component; Island collects these children to choose where its dock goes.
 */
using UnityEngine;

public class DockingPos : MonoBehaviour
{

    void Start()
    {

    }

    void Update()
    {

    }
}
