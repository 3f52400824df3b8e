using UnityEngine;

/// <summary>
/// 오염된 적 배를 스폰하는 오브젝트
/// </summary>
public class EliteEnemySpawner : MonoBehaviour
{
    /// <summary>
    /// Configured in the scene; this class has no behaviour of its own.
    /// </summary>
    public int enemyLevel;
    public bool isRespawnEnemy;
    public int respawnCoolTime;
}
