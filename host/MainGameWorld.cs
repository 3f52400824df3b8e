// MainGame setup, part: World.
using UnityEngine;
using static SceneKit;

public static partial class Scenes
{
    static void WorldPrefabs() { }

    static void MainGameWorld(MainGameRefs r) { }
}
