/*
 * Edit-mode tooling that turns the map objects placed in a scene into one JSON file per cube and
 * world number and reads such files back. Save gathers islands, rocks, gates, patrols, bosses and
 * environment objects, copies their current transforms into their status records, and gives
 * unnamed patrols and bosses new keys. It writes a WorldData through JsonUtility into the
 * project's Resources/MapData folder, where GetWorldData loads it as a text asset. While in the
 * editor, Update also tracks the distance between two chosen transforms for measuring island
 * spacing.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// Serialized whole by JsonUtility; a file lacking a field reads back with its default, 0 for the
/// world size, which GetWorldData replaces.
/// </summary>
[System.Serializable]
public class WorldData
{
    public int cubeNum;
    public int worldNum;

    public List<IslandStatus> islandStatuslist = new List<IslandStatus>();
    public List<RockStatus> rockStatuslist = new List<RockStatus>();
    public List<GateStatus> gateList = new List<GateStatus>();
    public List<PatrolStatus> patrolStatusList = new List<PatrolStatus>();
    public List<BossStatus> bossStatusList = new List<BossStatus>();
    public List<EnvironmentStatus> environmentList = new List<EnvironmentStatus>();

    public int worldSizeX;
    public int worldSizeZ;

    public Color cameraColor;
    public Color lightColor;
}

/// <summary>
/// Two patrol records count as equal when their keys match, whatever their positions or courses.
/// </summary>
public class PatrolStatusComparer : IEqualityComparer<PatrolStatus>
{
    public bool Equals(PatrolStatus a, PatrolStatus b)
    {
        return a.patrolKey == b.patrolKey;
    }

    public int GetHashCode(PatrolStatus a)
    {
        return a.patrolKey.GetHashCode();
    }
}
[System.Serializable]
public struct IslandSpawnData
{
    [Header("메인 배가 있을경우 보조배들은 메인배를 따라다님")]
    public EShipType shipType;
    public int count;
    public IslandSpawnData(EShipType shipType, int count)
    {
        this.shipType = shipType;
        this.count = count;
    }
}

public class BossStatusComparer : IEqualityComparer<BossStatus>
{
    public bool Equals(BossStatus a, BossStatus b)
    {
        return a.bossKey == b.bossKey;
    }

    public int GetHashCode(BossStatus a)
    {
        return a.bossKey.GetHashCode();
    }
}

/// <summary>
/// ExecuteInEditMode makes Update run in the edit-mode scene too, so distBetween follows the two
/// measured transforms as they are moved.
/// </summary>
[ExecuteInEditMode]
public class WorldMaker : MonoBehaviour
{
    [HideInInspector] public int cubeNum = 1;
    [HideInInspector] public int worldNum = 1;


    public int worldSizeX = 10000;
    public int worldSizeZ = 10000;
    public int gridSize = 11;
    public int islandCount = 20;

    List<Transform> makeIslandTransList = new List<Transform>();

    [Header("바다/빛 색")]
    public Color cameraColor = myColor.GetColor(44, 141, 245, 255);
    public Color lightColor = Color.white;


    [HideInInspector] public Transform distATrans;
    [HideInInspector] public Transform distBTrans;

    [HideInInspector] public float distBetween;
    [HideInInspector] public string distTime;

    [HideInInspector] public bool isShowOnlyTwoIsland = false;

    public WorldPivot startPosition;

    /// <summary>
    /// The load path is relative to a Resources folder and has no extension, as Resources.Load
    /// needs; the save path sits under Application.dataPath, and both must name the same MapData
    /// folder for GetWorldData to find what Save wrote.
    /// </summary>
    const string gameDataProjectFilePathLoad = "MapData/Cube_{0}_{1}";
    const string gameDataProjectFilePathSave = "/Resources/MapData/";
    const string FileName = "Cube_{0}_{1}.json";

    public int islandStartId = 0;
    public int[] islandLevel;
    public int[] islandLevelCount;

    [HideInInspector] public int generateRockCount = 0;

    /// <summary>
    /// distBetween reads 0 whenever either transform is unset.
    /// </summary>
    void Update()
    {
        if (distATrans != null && distBTrans != null)
        {
            var offset = distATrans.position - distBTrans.position;
            distBetween = offset.magnitude;
        }
        else
            distBetween = 0;
    }

    /// <summary>
    /// Builds one tab-separated x and z line per island in ascending islandId order, skipping
    /// islands whose islandId is -1.
    /// </summary>
    public void ClipBoard()
    {
        StringBuilder log = new StringBuilder();
        var islands = Object.FindObjectsOfType(typeof(Island));
        var islandsList = islands.ToList();
        islandsList.Sort(new System.Comparison<object>(CompareIsland));

        if (islands.Length != 0)
        {
            foreach (Object obj in islandsList)
            {
                Island island = obj as Island;
                if (island.status.islandId != -1)
                {
                    log.Append(string.Format("{0}\t{1}\n", island.transform.position.x, island.transform.position.z));
                }
            }
        }
    }

    public void MakeIsland()
    {
    }

    public void MakeRocks()
    {
    }

    /// <summary>
    /// Rejects a position closer than minInterval to any island in makeIslandTransList, or outside
    /// the world rectangle centered on the origin. The half sizes use integer division before
    /// becoming floats, so a worldSizeX of 10001 gives bounds of -5000 to 5000.
    /// </summary>
    private bool IsCanIslandSpawnPosition(Vector3 pos, float minInterval)
    {
        bool state = true;
        for (int i = 0; i < makeIslandTransList.Count; i++)
        {
            var target = makeIslandTransList[i].transform.position;
            var dist = (pos - target).magnitude;
            if (dist < minInterval)
            {
                state = false;
                break;
            }
        }

        float minX = -worldSizeX / 2;
        float maxX = worldSizeX / 2;
        float minZ = -worldSizeZ / 2;
        float maxZ = worldSizeZ / 2;
        if (pos.x < minX || pos.x > maxX || pos.z < minZ || pos.z > maxZ)
        {
            Debug.Log("1");
            state = false;
        }

        return state;
    }

    private int CompareIsland(System.Object a, System.Object b)
    {
        var aValue = a as Island;
        var bValue = b as Island;

        if (aValue.status.islandId > bValue.status.islandId)
            return 1;
        else if (aValue.status.islandId < bValue.status.islandId)
            return -1;
        else
            return 0;
    }

    /// <summary>
    /// Puts patrols that already have a key before those with an empty key; inside each group it
    /// returns 0, and List.Sort is not stable, so order within a group is not kept.
    /// </summary>
    private int PatrolSort(System.Object a, System.Object b)
    {
        var aValue = a as MapDataPatrolObject;
        var bValue = b as MapDataPatrolObject;

        if ((aValue.patrolStatus.patrolKey == "") == (bValue.patrolStatus.patrolKey == ""))
        {
            return 0;
        }
        else if (aValue.patrolStatus.patrolKey == "")
            return 1;
        else if (bValue.patrolStatus.patrolKey == "")
            return -1;
        else
            return 0;
    }

    /// <summary>
    /// Same ordering as PatrolSort, for boss keys.
    /// </summary>
    private int BossSort(System.Object a, System.Object b)
    {
        var aValue = a as Boss;
        var bValue = b as Boss;

        if ((aValue.status.bossKey == "") == (bValue.status.bossKey == ""))
        {
            Debug.Log("0");
            return 0;
        }
        else if (aValue.status.bossKey == "")
        {
            Debug.Log("1");
            return 1;
        }
        else if (bValue.status.bossKey == "")
        {
            Debug.Log("-1");
            return -1;
        }
        else
            return 0;
    }

    /// <summary>
    /// Nothing is written when the scene has no Island, even if other map objects exist;
    /// FindObjectsOfType only returns active objects.
    /// </summary>
    public void Save()
    {
        Object[] islands = GameObject.FindObjectsOfType(typeof(Island));
        Object[] rocks = GameObject.FindObjectsOfType(typeof(Rock));
        Object[] gates = GameObject.FindObjectsOfType(typeof(Gate));
        UnityEngine.Object[] bosses = GameObject.FindObjectsOfType(typeof(Boss));
        UnityEngine.Object[] patrols = GameObject.FindObjectsOfType(typeof(MapDataPatrolObject));
        UnityEngine.Object[] environments = GameObject.FindObjectsOfType(typeof(MapEnvironmentObject));
        if (islands.Length == 0)
            return;

        WorldData worldData = new WorldData();
        worldData.cameraColor = cameraColor;
        worldData.lightColor = lightColor;
        worldData.cubeNum = cubeNum;
        worldData.worldNum = worldNum;

        foreach (var obj in islands)
        {
            Island island = obj as Island;
            IslandStatus status = island.status;
            status.islandPosition = island.transform.position;
            status.islandRotation = island.transform.rotation;

            worldData.islandStatuslist.Add(status);
        }

        foreach (var obj in rocks)
        {
            Rock rock = obj as Rock;
            var status = rock.GetStatus();
            worldData.rockStatuslist.Add(status);
        }

        //순찰섬 
        var patrolSortList = patrols.ToList();
        // Keyed patrols come first, so count has already passed over them when new keys are handed
        // out.
        patrolSortList.Sort(new System.Comparison<object>(PatrolSort));
        // Count rises once per patrol. After two kept keys Patrol_1_1_0 and Patrol_1_1_2 it is 2;
        // the Exists check then skips 2, and a new patrol gets Patrol_1_1_3.
        int count = 0;
        foreach (var obj in patrolSortList)
        {
            var patrol = obj as MapDataPatrolObject;
            var status = patrol.patrolStatus;
            if (status.patrolKey == "")
            {
                // A kept key may already hold this number (a patrol removed before it), so the
                // first free number is taken.
                while (patrolSortList.Exists(p => (p as MapDataPatrolObject).patrolStatus.patrolKey == string.Format("Patrol_{0}_{1}_{2}", cubeNum, worldNum, count)))
                    count++;
                status.patrolKey = string.Format("Patrol_{0}_{1}_{2}", cubeNum, worldNum, count);
            }

            // Start pose and course are read from the scene on every save, so moving a patrol or
            // its course points and saving again updates them; course order follows coruseList.
            status.startPosition = patrol.transform.position;
            status.startRotation = patrol.transform.rotation;

            status.patrolCourseList = new List<Vector3>();
            foreach (var course in patrol.coruseList) { status.patrolCourseList.Add(course.position); }

            status.enemyType = patrol.shipType;
            worldData.patrolStatusList.Add(status);
            // Also raised after a newly keyed patrol, so two new patrols never get the same
            // number.
            count++;
        }

        var bossSortList = bosses.ToList();
        bossSortList.Sort(new System.Comparison<object>(BossSort));
        count = 0;
        foreach (var obj in bossSortList)
        {
            var boss = obj as Boss;
            var status = boss.status;

            // Same key scheme as for patrols, with the Boss_ prefix.
            if (status.bossKey == "")
            {
                while (bossSortList.Exists(b => (b as Boss).status.bossKey == string.Format("Boss_{0}_{1}_{2}", cubeNum, worldNum, count)))
                    count++;
                status.bossKey = string.Format("Boss_{0}_{1}_{2}", cubeNum, worldNum, count);
            }

            var trans = boss.GetComponent<Transform>();
            status.position = trans.position;
            status.rotation = trans.rotation;
            worldData.bossStatusList.Add(status);
            count++;
        }



        worldData.worldSizeX = worldSizeX;
        worldData.worldSizeZ = worldSizeZ;


        // The entry at index i is the first gate whose Direction equals i. A gate whose Direction
        // lies outside 0 to gates.Length - 1, or repeats an earlier one, is left out, and a
        // missing direction shifts later ones down: four gates with directions 0, 1, 3 and 4 give
        // three entries, for 0, 1 and 3.
        for (int i = 0; i < gates.Length; i++)
        {
            for (int j = 0; j < gates.Length; j++)
            {
                Gate gt = gates[j] as Gate;
                if (i == gt.Direction)
                {
                    worldData.gateList.Add(gt.gateStatus);
                    break;
                }
            }
        }

        foreach (var environment in environments)
        {
            worldData.environmentList.Add((environment as MapEnvironmentObject).GetStatus());
        }

        string json = JsonUtility.ToJson(worldData);
        // CreateDirectory also makes missing parent folders and does nothing when the folder
        // exists; the file is overwritten whole on each save.
        if (!File.Exists(Application.dataPath + gameDataProjectFilePathSave))
        {
            Directory.CreateDirectory(Application.dataPath + gameDataProjectFilePathSave);
        }
        File.WriteAllText(Application.dataPath + gameDataProjectFilePathSave + string.Format(FileName, cubeNum, worldNum), json);
    }

    public void Load()
    {
    }

    private void MakeWallAndGate(WorldData worldData = null)
    {
    }

    public WorldData GetWorldData(int cube, int world)
    {
        // Returns null, after a console message, when no text asset matches, so callers must check
        // for it.
        TextAsset asset = Resources.Load<TextAsset>(string.Format(gameDataProjectFilePathLoad, cube, world));
        if (asset == null)
        {
            print("TextAsset is NULL");
            return null;
        }

        var worldData = JsonUtility.FromJson<WorldData>(asset.text);

        // A world size of 0, as from a file saved without that field, falls back to 10000 by
        // 10000, the inspector defaults.
        if (worldData.worldSizeX == 0)
        {
            worldData.worldSizeX = 10000;
            worldData.worldSizeZ = 10000;
        }

        return worldData;
    }
}
