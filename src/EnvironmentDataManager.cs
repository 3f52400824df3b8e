/*
 * Maps environment ids to the prefab entries set in environmentList. Awake builds the lookup, and
 * GetEnvironmentData reads from it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 환경 오브젝트 데이터 매니저.
/// 생성한 데이터를 enum EEnvironment 순서대로 넣음.
/// </summary>
public class EnvironmentDataManager : MonoBehaviour {

    public static EnvironmentDataManager Instance;

    void Awake()
    {
        Instance = this;

        AddDictionaryList();
    }

    public List<EnvironmentData> environmentList = new List<EnvironmentData>();
    Dictionary<EEnvironment, EnvironmentData> environmentDic = new Dictionary<EEnvironment, EnvironmentData>(new EEnvironmentComparer());

    /// <summary>
    /// Rebuilds the lookup from scratch; when ids repeat, the first entry in the list wins and
    /// later ones are ignored.
    /// </summary>
    public void AddDictionaryList()
    {
        environmentDic.Clear();

        foreach (EnvironmentData environment in environmentList)
        {
            if (environmentDic.ContainsKey(environment.id) == false)
            {
                environmentDic.Add(environment.id, environment);
            }
        }
    }

    /// <summary>
    /// Returns null instead of throwing when an id has no entry.
    /// </summary>
    public EnvironmentData GetEnvironmentData(EEnvironment id)
    {
        if (environmentDic.ContainsKey(id) == false)
        {
            return null;
        }

        return environmentDic[id];
    }
}

[System.Serializable]
public class EnvironmentData
{
    public EEnvironment id;

    public GameObject environmentSrc;

}
