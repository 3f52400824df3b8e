/*
 * Turns this object along the main camera's forward direction on the axis chosen by the axis
 * field, once in Awake and, when isAlways is set, again in every LateUpdate. Each of the six cases
 * assigns the camera forward, or its negation, to this transform's forward, right or up vector.
 * Nothing happens while no main camera is found.
 */
using UnityEngine;

public class UI_Billboard : MonoBehaviour
{
    /// <summary>
    /// Hides the inherited Component.transform and is filled in Awake, so it is null before Awake
    /// runs.
    /// </summary>
    [HideInInspector]
    public Transform transform;
    [SerializeField]
    private BillboardAxis axis;

    /// <summary>
    /// When false, only the orientation set in Awake is used, and the object does not follow later
    /// camera turns.
    /// </summary>
    public bool isAlways;

    private void Awake()
    {
        transform = GetComponent<Transform>();

		if (Camera.main != null)
		{
			switch (axis)
			{
				case BillboardAxis.FORWARD:
					{
						transform.forward = Camera.main.transform.forward;
					}
					break;
				case BillboardAxis.RIGHT:
					{
						transform.right = Camera.main.transform.forward;
					}
					break;
				case BillboardAxis.BACK:
					{
						transform.forward = -Camera.main.transform.forward;
					}
					break;
				case BillboardAxis.LEFT:
					{
						transform.right = -Camera.main.transform.forward;
					}
					break;
				case BillboardAxis.UP:
					{
						transform.up = Camera.main.transform.forward;
					}
					break;
				case BillboardAxis.DOWN:
					{
						transform.up = -Camera.main.transform.forward;
					}
					break;
			}
		}

    }

    private void LateUpdate()
    {
        // Runs in LateUpdate, so it uses the camera orientation as it stands after every Update
        // call of the frame.
        if(Camera.main != null && isAlways)
        {
            switch (axis)
            {
                case BillboardAxis.FORWARD:
                    {
                        transform.forward = Camera.main.transform.forward;
                    }
                    break;
                case BillboardAxis.RIGHT:
                    {
                        transform.right = Camera.main.transform.forward;
                    }
                    break;
                case BillboardAxis.BACK:
                    {
                        transform.forward = -Camera.main.transform.forward;
                    }
                    break;
                case BillboardAxis.LEFT:
                    {
                        transform.right = -Camera.main.transform.forward;
                    }
                    break;
                case BillboardAxis.UP:
                    {
                        transform.up = Camera.main.transform.forward;
                    }
                    break;
                case BillboardAxis.DOWN:
                    {
                        transform.up = -Camera.main.transform.forward;
                    }
                    break;
            }
        }
    }
}
