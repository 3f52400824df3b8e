// What the parts of the MainGame setup hand each other while building the scene.
using UnityEngine;

public class MainGameRefs
{
    public GameManager gameManager;
    public Camera mainCamera;
    public Light directionalLight;
    public FollowTarget followTarget;
    public WorldMaker worldMaker;
    public WorldManager worldManager;
    public WeatherManager weatherManager;
    public UI_Manager uiManager;
    public EnemySpawnManager enemySpawnManager;   // the world part sets its ghostHandSrc (the GhostStatue prefab)
}
