// The separate tutorial scene (never loaded by name in the game; the host starts it with
// `--scene Tutorial`): the MainGame objects, GameManager disabled, plus TutorialSceneManager on map Cube_0_0.
using UnityEngine;
using static SceneKit;

public static partial class Scenes
{
    public const string TutorialSceneName = "Tutorial";
    public const int TutorialIslandId = 9999;

    static void TutorialScene()
    {
        var r = new MainGameRefs();
        MainGameManagers(r);
        MainGameWorld(r);
        MainGameUI(r);
        // GameManager stays in the scene disabled: its Awake gives WorldManager its Instance, its
        // Start (which would build the saved world and a second ship) does not run.
        r.gameManager.enabled = false;
        // The tutorial island is the scene's home port, open for docking like island 0 of a new save.
        PlayerInfo.Instance.SetClearIsland(TutorialIslandId);
        // The fleet HP panel reads GameManager's player ship, which this scene does not spawn.
        foreach (var panel in r.uiManager.GetComponentsInChildren<UI_InIslandShipHealth>(true))
            Object.DestroyImmediate(panel);
        var tutorial = Root("TutorialSceneManager").AddComponent<TutorialSceneManager>();
        tutorial.worldMaker = r.worldMaker;
        tutorial.worldManager = r.worldManager;
        tutorial.followTarget = r.followTarget;
        Activate();
    }
}
