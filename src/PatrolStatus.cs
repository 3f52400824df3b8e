using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One patrol fleet of a map file. patrolKey ("Patrol_{cube}_{world}_{n}") is also its cooldown
/// key; an empty key means WorldMaker has not named it yet.
/// </summary>
[System.Serializable]
public class PatrolStatus
{
    public string patrolKey = "";
    public EShipType enemyType;
    public int minLevel = 1;
    // 재생성 쿨타임(초)
    public int coolTime;
    public Vector3 startPosition;
    public Quaternion startRotation;
    public List<Vector3> patrolCourseList = new List<Vector3>();
    public List<IslandSpawnData> spawnList = new List<IslandSpawnData>();
}
