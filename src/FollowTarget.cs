using UnityEngine;
using DG.Tweening;

/// <summary>
/// Camera rig. It stands on its target every LateUpdate and carries cameraPivot (with the camera
/// under it) as a child; the camera sits rotation * Offset from where it was placed under the rig.
/// While isPause is set, others move the rig (docking, gate travel) and it leaves its own transform
/// and the camera alone (the berth view takes the Offset of the moment it docks).
/// </summary>
public class FollowTarget : MonoBehaviour
{
    public static FollowTarget Instance;

    public Transform cameraPivot;

    public bool isPause = false;
    public bool isSmooth = false;
    /// <summary>
    /// The camera's offset in the rig's own rotation; (0, 0, -42) is the normal follow offset.
    /// </summary>
    public Vector3 Offset = new Vector3(0f, 0f, -42f);

    [SerializeField] private float smoothSpeed = 4f;
    [SerializeField] private float formationOrthoSize = 30f;

    private Transform target;
    private Camera myCamera;

    private Vector3 pivotLocalPosition;
    private Vector3 cameraLocalPosition;
    private Quaternion pivotLocalRotation;
    private float orthoSize;
    private float beforeFormationOrthoSize;

    private void Awake()
    {
        Instance = this;

        if (cameraPivot == null && transform.childCount > 0)
        {
            cameraPivot = transform.GetChild(0);
        }
        if (cameraPivot != null)
        {
            pivotLocalPosition = cameraPivot.localPosition;
            pivotLocalRotation = cameraPivot.localRotation;
        }

        myCamera = GetComponentInChildren<Camera>();
        if (myCamera == null)
        {
            myCamera = Camera.main;
        }
        orthoSize = myCamera != null ? myCamera.orthographicSize : 45f;
        if (myCamera != null)
        {
            cameraLocalPosition = myCamera.transform.localPosition;
        }
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void SetTarget(Transform target)
    {
        this.target = target;
        if (target != null && !isPause)
        {
            transform.position = GetFollowPosition();
        }
    }

    private Vector3 GetFollowPosition()
    {
        return target.position;
    }

    private void PlaceCamera(bool smooth)
    {
        if (myCamera != null && myCamera.transform.IsChildOf(transform))
        {
            Vector3 cameraGoal = cameraLocalPosition + Offset;
            myCamera.transform.localPosition = smooth ? Vector3.Lerp(myCamera.transform.localPosition, cameraGoal, Mathf.Clamp01(Time.deltaTime * smoothSpeed)) : cameraGoal;
        }
    }

    private void LateUpdate()
    {
        if (isPause || target == null)
        {
            return;
        }

        PlaceCamera(isSmooth);
        Vector3 goal = GetFollowPosition();
        if (isSmooth)
        {
            transform.position = Vector3.Lerp(transform.position, goal, Mathf.Clamp01(Time.deltaTime * smoothSpeed));
        }
        else
        {
            transform.position = goal;
        }
    }

    /// <summary>
    /// Puts the pivot and the zoom back to how they were at start, e.g. after the gate flight.
    /// </summary>
    public void CameraPivotReset()
    {
        if (cameraPivot != null)
        {
            cameraPivot.DOKill();
            cameraPivot.localPosition = pivotLocalPosition;
            cameraPivot.localRotation = pivotLocalRotation;
        }

        Camera cam = GetCamera();
        if (cam != null)
        {
            cam.DOKill();
            cam.orthographicSize = orthoSize;
        }
    }

    /// <summary>
    /// Docking: the rig stops following and frames the berth beside the dock, facing the dock's
    /// way. Undocking (OutIsland) turns the rig back and clears isPause.
    /// </summary>
    public void IslandCameraSetting(Transform dock)
    {
        if (dock == null)
        {
            return;
        }

        isPause = true;
        isSmooth = false;
        transform.DOKill();

        Quaternion rot = Quaternion.Euler(0f, dock.eulerAngles.y, 0f);
        // The same berth the ship is moved to in GameManager.InIsland.
        Vector3 berth = dock.TransformVector(new Vector3(-22f, -2f, -22f)) + dock.position;
        berth.y = 0f;

        transform.rotation = rot;
        transform.position = berth;
        PlaceCamera(false);
    }

    /// <summary>
    /// The formation screen zooms in on the fleet and glides to the new offset; closing it zooms
    /// back out.
    /// </summary>
    public void FormationCameraSetting(bool active)
    {
        Camera cam = GetCamera();
        if (active)
        {
            isSmooth = true;
            if (cam != null)
            {
                beforeFormationOrthoSize = cam.orthographicSize;
                cam.DOKill();
                cam.DOOrthoSize(formationOrthoSize, 0.5f).SetUpdate(true);
            }
        }
        else if (cam != null && beforeFormationOrthoSize > 0f)
        {
            cam.DOKill();
            cam.DOOrthoSize(beforeFormationOrthoSize, 0.5f).SetUpdate(true);
        }
    }

    private Camera GetCamera()
    {
        if (myCamera == null)
        {
            myCamera = Camera.main;
        }
        return myCamera;
    }
}
