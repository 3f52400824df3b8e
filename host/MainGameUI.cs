// MainGame setup, part: UI.
using UnityEngine;
using static SceneKit;

public static partial class Scenes
{
    static void UIPrefabs() { }

    static void MainGameUI(MainGameRefs r) { }
}
