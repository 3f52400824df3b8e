using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One island of a map file (WorldData.islandStatuslist, written with JsonUtility). islandId is the
/// row of IslandSheetData and the key of the clear flag; -1 marks a spot that is not a real island.
/// </summary>
[System.Serializable]
public class IslandStatus
{
    public int islandId = -1;
    public Vector3 islandPosition;
    public Quaternion islandRotation;
    public EIsland islandType;
    public string nameText = "";
    // -1 이면 도킹 위치 지정 안함
    public int selectedDockNumber = -1;
    public List<IslandSpawnData> spawnList = new List<IslandSpawnData>();
}
