// MainGame setup, part: Managers.
using UnityEngine;
using static SceneKit;

public static partial class Scenes
{
    static void ShipPrefabs() { }

    static void MainGameManagers(MainGameRefs r) { }
}
