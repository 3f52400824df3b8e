/*
 * Builds one world from its WorldData and tears it down again: islands, rocks, environment pieces,
 * bosses, patrol enemies, walls, gates and their world-map markers. Islands, rocks and environment
 * pieces go into a 15 by 15 grid over the world bounds, start inactive, and are switched on only
 * in the 3 by 3 cells around a position passed to ObjSetActive or Check. GenerateWorld sets the
 * bounds and cell sizes that GetIndex relies on before adding anything to the grid. ClearWorld
 * empties the lists, grid cells and patrol markers between worlds, and while the world map is open
 * Update counts down patrol cooldowns and respawns each patrol whose time runs out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Text;

public class WorldManager : MonoBehaviour
{

    /// <summary>
    /// These lists hold what GenerateWorld instantiates and are emptied only by ClearWorld.
    /// </summary>
    [HideInInspector]
    public List<Island> islandList = new List<Island>();
    [HideInInspector]
    public List<Rock> rockList = new List<Rock>();
    [HideInInspector]
    public List<GameObject> environmentList = new List<GameObject>();
    /// <summary>
    /// Maps islandId to island for non-blank islands whose id is not -1; on duplicate ids the first
    /// island wins.
    /// </summary>
    private Dictionary<int, Island> islandDic = new Dictionary<int, Island>();
    /// <summary>
    /// Same keys as islandDic, pointing at each island's world-map icon; RefreshDestination finds
    /// the marker parent here.
    /// </summary>
    private Dictionary<int, UI_WorldMapIsland> worldmapIslandDic = new Dictionary<int, UI_WorldMapIsland>();
    /// <summary>
    /// Index 0 top, 1 bottom, 2 left, 3 right, matching the position order in MakeWallAndGate and
    /// the direction each gate receives.
    /// </summary>
    [HideInInspector]
    public Gate[] gates = new Gate[4];

    [SerializeField] private GameObject gateSrc;
    [SerializeField] private GameObject wallSrc;
    [HideInInspector]
    public List<GameObject> wallObjList = new List<GameObject>();

    /// <summary>
    /// Grid cells indexed [x][z], gridCount per side, created once in Awake and reused for every
    /// world.
    /// </summary>
    List<List<Grid>> gridList;

    public WorldData selectedWorldData { get; private set; }

    public Gate TopGate
    {
        get { return gates[0]; }
    }

    public Gate BottomGate
    {
        get { return gates[1]; }
    }

    public Gate LeftGate
    {
        get { return gates[2]; }
    }

    public Gate RightGate
    {
        get { return gates[3]; }
    }

    /// <summary>
    /// Half the world size with integer division, so worldSizeX 301 gives maxX 150 and minX -150.
    /// </summary>
    public int minX;
    public int maxX;
    public int minZ;
    public int maxZ;

    /// <summary>
    /// Cell size per axis: worldSizeX 300 over 15 cells gives intervalX 20.
    /// </summary>
    float intervalX;
    float intervalZ;
    const int gridCount = 15;

    /// <summary>
    /// Patrols still on cooldown, each with the countdown marker shown on the world map; key
    /// equality comes from PatrolStatusComparer.
    /// </summary>
    private Dictionary<PatrolStatus, UI_PatrolCooltime> patrolDic = new Dictionary<PatrolStatus, UI_PatrolCooltime>(new PatrolStatusComparer());

    [SerializeField] private Camera mainCamera;
    [SerializeField] private Light directionalLight;

    private StringBuilder sb = new StringBuilder();

    private List<ShipEnemyController> patrolEnemySpawnList = new List<ShipEnemyController>();
    private List<Boss> bossList = new List<Boss>();

    /// <summary>
    /// The player's destination marker on the world map, replaced by RefreshDestination.
    /// </summary>
    private GameObject destinationIconObj;

    private bool isGenerate = false;

    [Header("BossPrefabs")]
    [SerializeField] private GameObject krakenSrc; // 크라켄
    [SerializeField] private GameObject treeSrc; // 나무 보스
    [SerializeField] private GameObject turtleSrc; // 거대 거북이
    [SerializeField] private GameObject sharkSrc; // 거대 상어
    [SerializeField] private GameObject sirenSrc; // 인어공주

    /// <summary>
    /// Fills every cell before any AddObject call; Insert at the current count appends, the same as
    /// Add.
    /// </summary>
    private void Awake()
    {
        gridList = new List<List<Grid>>();
        
        for (int i = 0; i < gridCount; i++)
        {
            gridList.Insert(i, new List<Grid>());
            for (int j = 0; j < gridCount; j++) 
            {
                gridList[i].Insert(j, new Grid());
            }
        }
    }

    private void Update()
    {
        // Cooldowns are only checked in frames where the world map is open, so expiry is acted on
        // only then.
        if (UI_Manager.Instance.ui_worldMap.gameObject.activeSelf == true)
        {
            // ToList iterates over a copy, so removing an expired patrol from patrolDic inside the
            // loop does not break enumeration.
            foreach (var value in patrolDic.ToList())
            {
                sb.Length = 0;
                System.TimeSpan coolTime = CoolTimeManager.GetLeftCoolTime(value.Key.patrolKey);
                // Formats minutes:seconds, so 125.7 s becomes "2:05".
                sb.Append((int)(coolTime.TotalSeconds / 60));
                sb.Append(":");
                sb.Append(string.Format("{0:00}", (int)(coolTime.TotalSeconds % 60)));
                value.Value.SetText(sb.ToString());
                // When time is up, the patrol is spawned, its marker destroyed and the entry
                // removed.
                if (coolTime.TotalSeconds <= 0)
                {
                    SpawnPatrolEnemy(value.Key);
                    Destroy(value.Value.gameObject);
                    patrolDic.Remove(value.Key);
                    continue;
                }
            }
        }
    }

    /// <summary>
    /// Destroyed entries are skipped through Unity's null check; walls and gates stay until the
    /// next MakeWallAndGate replaces them.
    /// </summary>
    public void ClearWorld()
    {
        worldmapIslandDic.Clear();
        foreach (var island in islandList)
        {   
            if(island != null)
                Destroy(island.gameObject);
        }
        islandList.Clear();
        foreach (var rock in rockList)
        {
            if (rock != null)
                Destroy(rock.gameObject);
        }
        rockList.Clear();
        foreach (var environment in environmentList)
        {
            if (environment != null)
                Destroy(environment);
        }
        environmentList.Clear();
        // Patrol enemies and bosses are not in the grid, so they are removed separately here.
        EnemyAllDestroy();
        foreach (var patrol in patrolDic)
        {
            Destroy(patrol.Value.gameObject);
        }
        patrolDic.Clear();

        // Cells are emptied but kept, since gridList is built only once in Awake.
        for (int idx = 0; idx < gridList.Count; idx++)
        {
            foreach(var grid in gridList[idx])
            {
                grid.haveObjList.Clear();
            }
        }
    }

    /// <summary>
    /// 해당 월드 생성
    /// </summary>
    public void GenerateWorld(int cube, int world)
    {
        // islandDic is reset here rather than in ClearWorld, while islandList is only emptied by
        // ClearWorld.
        islandDic.Clear();
        isGenerate = true;
        WorldData worldData = null;
        worldData = GameManager.Instance.worldMaker.GetWorldData(cube, world);
        selectedWorldData = worldData;

        //카메라와 빛의 색 변경
        mainCamera.backgroundColor = selectedWorldData.cameraColor;
        directionalLight.color = selectedWorldData.lightColor;
        GameManager.Instance.weatherManager.OriginalColorChange(selectedWorldData.cameraColor, selectedWorldData.lightColor);

        // 월드맵 최대 좌표 설정 및 그리드 설정
        UI_Manager.Instance.ui_worldMap.SetSize(selectedWorldData.worldSizeX, selectedWorldData.worldSizeZ);
        // Bounds and cell sizes must be set before the AddObject calls below, because GetIndex
        // reads them.
        maxX = selectedWorldData.worldSizeX / 2;
        minX = -maxX;
        maxZ = selectedWorldData.worldSizeZ / 2;
        minZ = -maxZ;

        intervalX = selectedWorldData.worldSizeX / (float)gridCount;
        intervalZ = selectedWorldData.worldSizeZ / (float)gridCount;


        if (selectedWorldData != null)
        {
            foreach (IslandStatus islandStatus in selectedWorldData.islandStatuslist)
            {
               IslandData data = IslandDataManager.Instance.GetIslandData(islandStatus.islandType);
                // The instance is deactivated by AddObject and stays hidden until its grid cell is
                // activated.
                GameObject islandObj = Instantiate(data.source);
               Island island = islandObj.GetComponent<Island>();
                island.SetIslandData(islandStatus);

                AddObject(islandObj);
                islandList.Add(island);

                // Blank islands are still placed and gridded but get no map icon, dock,
                // destination marker or dictionary entry.
                if (islandStatus.islandType != EIsland.Island_BLANK)
                {
                    // 미니맵 오브젝트 생성
                    Transform iconObj = UI_Manager.Instance.ui_worldMap.GenerateObject(islandStatus.islandPosition, islandStatus.islandRotation, data.minimapIcon, 1.0f);
                    if (island.myDock != null) // 해당 아일랜드에 항구가 있을 경우 (독 아이콘 생성)
                    {
                        UI_Manager.Instance.ui_worldMap.GenerateDock(island.myDock.transform.position, iconObj);
                        if (PlayerInfo.Instance.myData.destinationIslandId == islandStatus.islandId) // 해당 섬의 id에 플레이어 목적지와 일치할 경우 
                        {
                            destinationIconObj = UI_Manager.Instance.ui_worldMap.GenerateDestinationIcon(island.myDock.transform.position, iconObj);
                        }
                    }
                    if (islandStatus.islandId != -1) // 스폰지인가?
                    {
                        if (!islandDic.ContainsKey(islandStatus.islandId))
                            islandDic.Add(islandStatus.islandId, island); // 아이디 값 딕셔너리에 추가
                        // Islands with an id get their world-map icon registered and linked back
                        // to the island.
                        UI_WorldMapIsland worldMapIsland = iconObj.gameObject.GetComponent<UI_WorldMapIsland>();

                        if (!worldmapIslandDic.ContainsKey(islandStatus.islandId))
                            worldmapIslandDic.Add(islandStatus.islandId, worldMapIsland);

                        worldMapIsland.targetScalePivot = UI_Manager.Instance.ui_worldMap.PivotTransform;
                        worldMapIsland.SetData(island);
                    }
                }
                
            }

            // 바위 생성 절차
            foreach (RockStatus rockStatus in selectedWorldData.rockStatuslist)
            {
                RockStatus status = rockStatus;
                RockData rockData = IslandDataManager.Instance.GetRockData(status.rockType);
                GameObject rockObj = Instantiate(rockData.source);
                Rock rock = rockObj.GetComponent<Rock>();
                rock.SetStatus(status);
                AddObject(rockObj);
                rockList.Add(rock);
                // A rock gets a map icon only when its data has one and it is not flagged
                // isNotDrawWorldMap; the icon is scaled by the rock's local x scale.
                if (rockData.minimapIcon != null)
                {
                    if (!status.isNotDrawWorldMap)
                        UI_Manager.Instance.ui_worldMap.GenerateObject(status.rockPosition, status.rockRotaion, rockData.minimapIcon, status.rockLocalScale.x);
                }
            }

            //순찰중인 해적선 마크 생성 절차
            foreach (PatrolStatus patrolStatus in selectedWorldData.patrolStatusList)
            {
                // Three cases: no cooldown key spawns the patrol; an expired key is deleted and
                // the patrol spawns; time left shows a countdown marker instead, and Update spawns
                // it later.
                bool need = true;
                if (CoolTimeManager.HaveKey(patrolStatus.patrolKey))
                {
                    if (CoolTimeManager.GetLeftCoolTime(patrolStatus.patrolKey).TotalSeconds <= 0)
                    {
                        CoolTimeManager.DeleteCoolTime(patrolStatus.patrolKey);
                    }
                    else
                    {
                        AddPatrolCoolTimeList(patrolStatus);
                        need = false;
                    }
                }

                if(need)
                    SpawnPatrolEnemy(patrolStatus);
            }

            //환경 오브젝트를 생성하는 절차
            foreach (var environmentStatus in selectedWorldData.environmentList)
            {
                GameObject envSrc = EnvironmentDataManager.Instance.GetEnvironmentData(environmentStatus.myType).environmentSrc;
                GameObject obj = Instantiate(envSrc);
                obj.GetComponent<MapEnvironmentObject>().SetStatus(environmentStatus);
                AddObject(obj);
                environmentList.Add(obj);
            }

            foreach(var bossStatus in selectedWorldData.bossStatusList)
            {
                // A cleared boss gets only a clear marker at its position's x and z on the world
                // map, using the boss icon, and is not spawned.
                if(PlayerInfo.Instance.GetIsClearBoss(bossStatus.bossKey))
                {
                    var clearObj = UI_Manager.Instance.ui_worldMap.GenerateBossClear();
                    Vector3 vec = bossStatus.position;
                    clearObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(vec.x, vec.z);
                    clearObj.GetComponent<UnityEngine.UI.Image>().sprite = BossDataManager.Instance.GetBossData(bossStatus.bossType).bossIcon;
                    continue;
                }

                GameObject bossSrc = null;
                bossSrc = BossDataManager.Instance.GetBossData(bossStatus.bossType).bossSrc;
                // Bosses are placed at their stored position and rotation outside the grid, so
                // cell activation never hides them.
                if (bossSrc != null)
                {
                    var boss = Instantiate(bossSrc, bossStatus.position, bossStatus.rotation).GetComponent<Boss>();
                    boss.status = bossStatus;
                    bossList.Add(boss);
                }
            }
        }

        // Walls and gates come last; the world-map gate labels are then filled from the new gates
        // array.
        MakeWallAndGate();
        UI_Manager.Instance.ui_worldMap.SetGateWorldText(gates);
    }

    private void SpawnPatrolEnemy(PatrolStatus data)
    {
        // The patrol level never falls below the player's main ship level: minLevel 5 with ship
        // level 3 gives 5, with ship level 8 gives 8.
        int level = Mathf.Max(data.minLevel, (int)PlayerInfo.Instance.myData.mainShipLevel);
        ShipEnemyController ship = EnemySpawnManager.Instance.Spawn(data.enemyType, level).GetComponent<ShipEnemyController>();
        ship.SetPatrolData(data);
        patrolEnemySpawnList.Add(ship);
    }

    public void PatrolEnemyReset()
    {
        for (int idx = 0; idx < patrolEnemySpawnList.Count; idx++)
        {
            ShipEnemyController enemy = patrolEnemySpawnList[idx];
            if (enemy != null)
            {
                enemy.PatrolReset();
            }
            else
            {
                // A destroyed enemy is dropped and idx steps back so the element shifted into this
                // slot is checked too.
                patrolEnemySpawnList.Remove(enemy);
                idx--;
            }
        }
    }

    public void EnemyAllDestroy()
    {   
        for (int idx = 0; idx < patrolEnemySpawnList.Count; idx++)
        {
            ShipEnemyController enemy = patrolEnemySpawnList[idx];
            if (enemy != null)
            {
                // Each enemy's world-map icon is removed before the enemy itself is destroyed.
                enemy.PatrolIconDestroy();
                Destroy(enemy.gameObject);
            }
        }
        patrolEnemySpawnList.Clear();

        for (int idx = 0; idx < bossList.Count; idx++)
        {
            var boss = bossList[idx];
            if (boss != null)
            {
                boss.IconDestroy();
                Destroy(boss.gameObject);
            }
        }
        bossList.Clear();
    }

    public void AddPatrolCoolTimeList(PatrolStatus data)
    {
        // Places a countdown marker at the patrol's start position; patrolDic holds at most one
        // marker per patrol.
        UI_WorldMapSameScale patrolSameScale = UI_Manager.Instance.ui_worldMap.GeneratePatrolCoolTime();
        patrolSameScale.SetPosition(data.startPosition);
        UI_PatrolCooltime cooltime = patrolSameScale.GetComponent<UI_PatrolCooltime>();
        if (!patrolDic.ContainsKey(data))
        {
            patrolDic.Add(data, cooltime);
        }
    }

    /// <summary>
    /// 해당 월드에서 방향을 결정하여 벽과 게이트를 생성하는 함수.
    /// </summary>
    private void MakeWallAndGate()
    {
        // Previous gates and walls are destroyed before new ones are made.
        if(gates.Length != 0)
        {
            foreach(var gate in gates)
            {
                if(gate != null)
                    Destroy(gate.gameObject);
            }
            foreach (var wallObj in wallObjList)
            {
                if(wallObj != null)
                    Destroy(wallObj);
            }
        }

        gates = new Gate[4];

        int x = selectedWorldData.worldSizeX;
        int halfX = x / 2;
        int z = selectedWorldData.worldSizeZ;
        int halfZ = z / 2;

        Quaternion[] rotations = new Quaternion[4];
        Vector3[] pos = new Vector3[4];

        int idx;
        idx = 0;
        // Edge midpoints: worldSizeX 300 and worldSizeZ 200 put top at (0,0,100), bottom at
        // (0,0,-100), left at (-150,0,0) and right at (150,0,0).
        pos[idx++] = new Vector3(0, 0,  halfZ);
        pos[idx++] = new Vector3(0, 0, -halfZ);
        pos[idx++] = new Vector3(-halfX, 0, 0);
        pos[idx++] = new Vector3(halfX, 0, 0);

        idx = 0;
        rotations[idx++] = Quaternion.Euler(0, 0, 0);
        rotations[idx++] = Quaternion.Euler(0, 180, 0);
        rotations[idx++] = Quaternion.Euler(0, 270, 0);
        rotations[idx++] = Quaternion.Euler(0, 90, 0);
        for (int i = 0; i < pos.Length; i++)
        {
            Quaternion rot1, rot2;
            var wallObj = Instantiate(wallSrc, pos[i], Quaternion.identity);
            var wallObj2 = Instantiate(wallSrc, pos[i], Quaternion.identity);

            Wall wall = wallObj.GetComponent<Wall>();
            Wall wall2 = wallObj2.GetComponent<Wall>();
            // Each edge gets two walls back to back: top and bottom span worldSizeX at 0 and 180
            // degrees, left and right span worldSizeZ at 270 and 90.
            if (i < 2)
            {
                rot1 = rotations[0];
                rot2 = rotations[1];
                wall.SetSize(x);
                wall2.SetSize(x);
            }
            else
            {
                rot1 = rotations[2];
                rot2 = rotations[3];
                wall.SetSize(z);
                wall2.SetSize(z);
            }
            wallObj.transform.rotation = rot1;
            wallObj2.transform.rotation = rot2;
            wallObjList.Add(wallObj);
            wallObjList.Add(wallObj2);

            // Gate i takes rotation i, direction i and gateList[i], so gateList needs at least
            // four entries in this order.
            var gateObj = Instantiate(gateSrc, pos[i], rotations[i]);
            Gate gate = gateObj.GetComponent<Gate>();
            gate.SetDirection(i);
            gate.gateStatus = selectedWorldData.gateList[i];
            // Door state comes from whether the player has cleared this cube, world and direction.
            gate.SetDoor(PlayerInfo.Instance.GetIsClearDoor(selectedWorldData.cubeNum, selectedWorldData.worldNum, i));
            gates[i] = gate;
        }
    }

    /// <summary>
    /// Waits three frames, then moves the destination marker up one parent level and last among its
    /// siblings so it draws above the other children there.
    /// </summary>
    public void DestinationIconLastSilblingCheck()
    {
        StartCoroutine(NextFrame());
    }

    IEnumerator NextFrame()
    {
        yield return null;
        yield return null;
        yield return null;
        if (destinationIconObj != null)
        {
            destinationIconObj.transform.SetParent(destinationIconObj.transform.parent.parent);
            destinationIconObj.transform.SetAsLastSibling();
        }
    }

    public void RefreshDestination(Island island)
    {   
        if (destinationIconObj != null)
            Destroy(destinationIconObj);
        // The old marker is removed even when island is null; a new one is made only for the
        // player's destination island that has a world-map icon, and that island must have a dock.
        if (island == null)
        {
            return;
        }

        // 워프 시 목적지 마커 리프레시 용도
        if (PlayerInfo.Instance.myData.destinationIslandId == island.status.islandId && worldmapIslandDic.ContainsKey(island.status.islandId))
        {
            Transform iconObj = worldmapIslandDic[island.status.islandId].transform;
            destinationIconObj = UI_Manager.Instance.ui_worldMap.GenerateDestinationIcon(island.myDock.transform.position, iconObj);
            destinationIconObj.transform.SetParent(destinationIconObj.transform.parent.parent);
            destinationIconObj.transform.SetAsLastSibling();
        }
    }

    /// <summary>
    /// Compares squared distances from each island's stored position, skipping negative ids;
    /// returns null when none qualify and keeps the first island on ties.
    /// </summary>
    public Island GetNearIsland(Vector3 pos)
    {
        Island returnIsland = null;
        float minSqrDist = float.PositiveInfinity;
        for (int i = 0; i < islandList.Count; i++)
        {
            if (islandList[i].status.islandId < 0)
                continue;
            Vector3 vec = islandList[i].status.islandPosition - pos;
            float sqrDist = vec.sqrMagnitude;

            if (minSqrDist > sqrDist)
            {
                minSqrDist = sqrDist;
                returnIsland = islandList[i];
            }
        }
        return returnIsland;
    }

    /// <summary>
    /// Negative ids always give null.
    /// </summary>
    public Island GetIslandData(int islandId)
    {
        // Blank islands are never added to islandDic, so their ids give null as well.
        if (islandId <= -1)
        {
            return null;
        }

        if (islandDic.ContainsKey(islandId))
            return islandDic[islandId];
        else
            return null;
    }

    /// <summary>
    /// The cell is chosen from the object's position at the moment of the call; an object that
    /// moves later stays in its original cell.
    /// </summary>
    public void AddObject(GameObject obj)
    {
        Vector3 pos = obj.transform.position;
        int indexX;
        int indexZ;
        GetIndex(pos, out indexX, out indexZ);
        gridList[indexX][indexZ].AddObject(obj);
        // Every gridded object starts inactive until ObjSetActive, Check or AllActive turns its
        // cell on.
        obj.SetActive(false);
    }

    public void AllActive(bool active)
    {
        for(int i=0;i<gridList.Count;i++)
        {
            for(int j=0;j<gridList[i].Count;j++)
            {
                gridList[i][j].AllActive(active);
            }
        }
    }

    /// <summary>
    /// With minX -150 and intervalX 20, x 35 gives (35+150)/20 = 9.25, cell 9; positions beyond the
    /// bounds clamp to cell 0 or 14.
    /// </summary>
    public void GetIndex(Vector3 pos, out int indexX, out int indexZ)
    {
        indexX = Mathf.Clamp((int)((pos.x - minX) / intervalX), 0, gridCount - 1);
        indexZ = Mathf.Clamp((int)((pos.z - minZ) / intervalZ), 0, gridCount - 1);
    }

    /// <summary>
    /// Turns on the 3 by 3 block around a cell, trimmed at the edges: cell (0,0) activates only
    /// cells 0 to 1 on each axis.
    /// </summary>
    public void Check(int indexX, int indexZ)
    {
        int xStart = Mathf.Clamp(indexX - 1, 0, gridCount - 1);
        int xEnd = Mathf.Clamp(indexX + 1, 0, gridCount - 1);

        int zStart = Mathf.Clamp(indexZ - 1, 0, gridCount - 1);
        int zEnd = Mathf.Clamp(indexZ + 1, 0, gridCount - 1);

        for (int x = xStart; x <= xEnd; x++)
        {
            for (int z = zStart; z <= zEnd; z++)
            {
                gridList[x][z].AllActive(true);
            }
        }
    }

    /// <summary>
    /// 해당 위치가 포함된 그리드와 그에 인접한 그리드의 액티브 설정
    /// </summary>
    public void ObjSetActive(Vector3 pos, bool active)
    {
        int xIndex;
        int zIndex;
        GetIndex(pos, out xIndex, out zIndex);

        ObjSetActive(xIndex, zIndex, active);
    }

    /// <summary>
    /// Same 3 by 3 block as Check, but sets it to the given state instead of always active.
    /// </summary>
    public void ObjSetActive(int indexX, int indexZ, bool active)
    {
        int xStart = Mathf.Clamp(indexX - 1, 0, gridCount - 1);
        int xEnd = Mathf.Clamp(indexX + 1, 0, gridCount - 1);

        int zStart = Mathf.Clamp(indexZ - 1, 0, gridCount - 1);
        int zEnd = Mathf.Clamp(indexZ + 1, 0, gridCount - 1);

        for (int x = xStart; x <= xEnd; x++)
        {
            for (int z = zStart; z <= zEnd; z++)
            {
                gridList[x][z].AllActive(active);
            }
        }
    }

    /// <summary>
    /// For a step from cell prev to cell index, hides the row or column one beyond prev on the side
    /// being left, then activates the block around index; moving x from 5 to 6 hides column 4 for z
    /// within indexZ±1.
    /// </summary>
    public void Check(int prevX, int prevZ, int indexX , int indexZ )
    {
        if (prevX != indexX)
        {
            int hideX;
            if (indexX > prevX)
            {
                hideX = prevX - 1;
            }
            else
            {
                hideX = prevX + 1;
            }
            // Clamping can land on a cell inside the new block: moving from 0 to 1 clamps -1 to 0,
            // which the final Check switches back on.
            hideX = Mathf.Clamp(hideX, 0, gridCount - 1);

            int zStart = Mathf.Clamp(indexZ - 1, 0, gridCount - 1);
            int zEnd = Mathf.Clamp(indexZ + 1, 0, gridCount - 1);
            for (int z = zStart; z <= zEnd; z++)
            {
                gridList[hideX][z].AllActive(false);
            }
        }

        if (prevZ != indexZ)
        {
            int hideZ;
            if (indexZ > prevZ)
            {
                hideZ = prevZ - 1;
            }
            else
            {
                hideZ = prevZ + 1;
            }
            hideZ = Mathf.Clamp(hideZ, 0, gridCount - 1);

            int xStart = Mathf.Clamp(indexX - 1, 0, gridCount - 1);
            int xEnd = Mathf.Clamp(indexX + 1, 0, gridCount - 1);
            for (int x = xStart; x <= xEnd; x++)
            {
                gridList[x][hideZ].AllActive(false);
            }
        }

        Check(indexX, indexZ);
    }
}

/// <summary>
/// A cell's objects; AllActive skips destroyed entries and calls SetActive only when the state
/// actually changes.
/// </summary>
public class Grid
{
    public List<GameObject> haveObjList = new List<GameObject>();
    public void AllActive(bool active)
    {
        foreach (var obj in haveObjList)
        {
            if (obj == null)
                continue;
            if (obj.activeSelf != active)
                obj.SetActive(active);
        }
    }

    public void AddObject(GameObject obj)
    {
        // Duplicates are ignored, so adding the same object twice keeps one entry.
        if (!haveObjList.Contains(obj))
            haveObjList.Add(obj);
    }

}
