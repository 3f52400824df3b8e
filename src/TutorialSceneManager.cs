/*
 * Runs the tutorial scene. Start plays the background loop, may generate the world, spawns the
 * player ship through ShipGenerator, docks it at island 9999 if that island exists, and then sets
 * the ship's level and model. InIsland snaps the ship in front of a dock, tweens it in, fades the
 * UI back and saves the selected island. OutIsland tweens the ship back out, restores camera
 * following, and re-enables the dock six seconds later.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;

public class TutorialSceneManager : MonoBehaviour
{
    public static TutorialSceneManager Instance;
    /// <summary>
    /// Set from the out values of SpawnMain, and stays null if the prefab lacks the component.
    /// </summary>
    public ShipBase playerShip { get; private set; }
    public ShipController playerShipController { get; private set; }
    public WorldMaker worldMaker;
    public WorldManager worldManager;
    public Docking anchoredDock;
    public FollowTarget followTarget;
    public bool IsInIsland;

    private void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    private void Start()
    {
        BGMManager.Instance.masterVolume = 0.6f;
        BGMManager.Instance.PlayBGM("wave_loop_freesound");
        // GenerateWorld(0, 0) runs only when both references are assigned.
        if (worldMaker != null && worldManager != null)
        {
            worldManager.GenerateWorld(0, 0);
        }

        ShipBase ship = null;
        ShipController controller = null;
        ShipGenerator.Instance.SpawnMain(Vector3.zero, Quaternion.Euler(0f, 135f, 0f), out ship, out controller);
        if (ship != null)
        {
            playerShip = ship;
        }

        if (controller != null)
        {
            playerShipController = controller;
        }

        // If GetIslandData finds id 9999, the ship starts docked at that island's dock. Otherwise
        // touch input is disabled and IsInIsland is false.
        Island isl = worldManager.GetIslandData(9999);
        if (isl != null)
        {
            InIsland(isl.myDock);
        }
        else
        {
            UI_Manager.Instance.TouchPanelActive(false);
            IsInIsland = false;
        }

        int x, z;
        // Converts the player's world position into the x, z pair that Check takes.
        worldManager.GetIndex(playerShip.transform.position, out x, out z);
        worldManager.Check(x, z);
        // The model always comes from the LEVEL_10 main record, while SetLevel uses the saved
        // mainShipLevel. Model and level are therefore chosen independently.
        ShipMainData data = ShipDataManager.Instance.GetMainData(EShipMain.LEVEL_10);
        playerShip.SetLevel(PlayerInfo.Instance.myData.mainShipLevel);
        playerShip.SpawnShipModel(data.modelSrc, ELayerType.Player);
    }

    public void InIsland(Docking dock)
    {
        // StopCoroutine with a string stops only coroutines started on this component by that same
        // name.
        StopCoroutine("CheckFarToIsland");
        Camera.main.orthographicSize = 45;
        UI_Manager.Instance.UIActive(false);
        UI_Manager.Instance.ui_mainGame.SetIslandName(dock.myIsland.status.nameText);

        anchoredDock = dock;
        anchoredDock.DockingActive(false);
        IsInIsland = true;
        followTarget.IslandCameraSetting(anchoredDock.transform);
        ShipController playerController = playerShipController;
        playerController.SetAutoDriveMode(false);
        // Velocities are zeroed so physics does not keep pushing the ship while the tween
        // positions it.
        playerController.rigidbody.velocity = Vector3.zero;
        playerController.rigidbody.angularVelocity = Vector3.zero;
        // The ship faces the opposite way from the dock, its y angle plus 180.
        playerController.transform.rotation = Quaternion.Euler(0f, anchoredDock.transform.rotation.eulerAngles.y + 180f, 0f);
        TouchPad.Instance.ForceTouchUp();

        // The offset is in the dock's local space, and TransformVector also applies the dock's
        // scale. With an unrotated, unit-scale dock at the origin, endPos is (-22, -2, -22) and
        // startPos is (-22, -2, -12). The ship therefore slides 10 units back into place.
        Vector3 offsetPos = new Vector3(-22f, -2f, -22f);
        Vector3 endPos = anchoredDock.transform.TransformVector(offsetPos) + anchoredDock.transform.position;
        Vector3 startPos = endPos + anchoredDock.transform.forward * 10f;

        playerController.transform.position = startPos;

        playerController.SubShipsTeleport(0.6f);
        foreach (ShipSubController sub in playerController.subShipList)
        {
            // Each sub ship moves 10 units relative, opposite the dock's forward, matching the
            // main ship's travel. SetUpdate(true) runs these tweens on unscaled time, so they also
            // advance when Time.timeScale is 0.
            sub.transform.DOMove(anchoredDock.transform.forward * -10, 3f).SetUpdate(true).SetRelative().SetEase(Ease.OutQuad);
        }
        // playerController.InIsland runs only after the 3-second approach completes.
        playerController.transform.DOMove(endPos, 3f).SetUpdate(true).SetEase(Ease.OutQuad).OnComplete(() => { playerController.InIsland(); });

        UI_Manager.Instance.BlackScreenOff(0.6f, () =>
        {
            UI_Manager.Instance.UIActiveFade(true);
            UI_Manager.Instance.ui_mainGame.UIMode(EUIMode.InIsland);
        });
        // The docked island's id is written and saved on every docking.
        PlayerInfo.Instance.myData.selectedIslandId = dock.myIsland.status.islandId;
        PlayerInfo.Instance.SaveData();
    }

    public void OutIsland()
    {
        // The coroutine drives the ship out while the camera rotates back to zero over 5 seconds.
        // Touch input returns only when that rotation finishes.
        StartCoroutine(OutIslandControlPlayerShip());
        playerShipController.OutIsland();

        followTarget.transform.DORotate(Vector3.zero, 5f).SetEase(Ease.OutQuart).OnComplete(() =>
        {
            UI_Manager.Instance.TouchPanelActive(true);
        });
        followTarget.isSmooth = true;
        followTarget.isPause = false;
    }

    private IEnumerator OutIslandControlPlayerShip()
    {
        ShipController playerController = playerShipController;
        // DOKill stops any unfinished docking tween without completing it, so that tween's
        // OnComplete does not fire.
        playerController.transform.DOKill();
        // A relative move of 28 units along the ship's forward at the moment of the call, lasting
        // 6 seconds.
        playerController.transform.DOMove(playerShip.transform.forward * 28, 6f).SetEase(Ease.InOutQuad).SetRelative();

        // IsInIsland turns false immediately, before the departure move ends.
        IsInIsland = false;

        // The dock is re-enabled only after the 6-second move, and only if a dock was recorded.
        yield return new WaitForSeconds(6f);
        if (anchoredDock != null)
        {
            anchoredDock.DockingActive(true);
        }
        UI_Manager.Instance.UIActiveFade(true);
    }

    public void TutorialOver()
    {
    }

    private void OnDestroy()
    {
        // Clears the static reference so later access finds null instead of a destroyed component.
        Instance = null;
    }
}
