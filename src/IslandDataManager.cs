/*
 * Keeps island and rock entries filled in the inspector and maps each by its enum id for lookup.
 * Awake sets the singleton and builds both maps; the getters return null for an id with no entry.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One island entry: its id, its prefab and its minimap icon.
/// </summary>
[System.Serializable]
public class IslandData
{
    public EIsland id;
    public GameObject source;
    public Sprite minimapIcon;
}



public class IslandDataManager : MonoBehaviour {

    public static IslandDataManager Instance;

    [SerializeField]
    List<IslandData> islandDataList = new List<IslandData>();

    Dictionary<EIsland, IslandData> islandDataDic = new Dictionary<EIsland, IslandData>();

    private void Awake()
    {
        Instance = this;
        AddDictionaryList();
    }

    /// <summary>
    /// Rebuilds both maps from their lists, clearing them first, so running it again adds no
    /// duplicates. Dictionary.Add throws on a repeated key, so each id may appear only once in each
    /// list.
    /// </summary>
    public void AddDictionaryList()
    {
        if(islandDataDic != null)
        {
            islandDataDic.Clear();
        }
        
        if(islandDataDic.Count <= 0)
        {
            foreach(IslandData island in islandDataList)
            {
                islandDataDic.Add(island.id, island);
            }
        }
        
        if(rockDataDic != null)
        {
            rockDataDic.Clear();
        }

        if (rockDataDic.Count <= 0)
        {
            foreach(RockData rock in rockDataList)
            {
                rockDataDic.Add(rock.id, rock);
            }
        }
    }
    
    /// <summary>
    /// Returns null instead of throwing when the id has no entry; GetRockData does the same for
    /// rocks.
    /// </summary>
    public IslandData GetIslandData(EIsland id)
    {
        if (islandDataDic.ContainsKey(id))
        {
            return islandDataDic[id];
        }
        return null;
    }

    [SerializeField]
    List<RockData> rockDataList = new List<RockData>();
    Dictionary<ERock, RockData> rockDataDic = new Dictionary<ERock, RockData>();


    public RockData GetRockData(ERock id)
    {
        if (rockDataDic.ContainsKey(id))
        {
            return rockDataDic[id];
        }
        return null;

    }

}

[System.Serializable]
public class RockData
{
    public ERock id;
    public GameObject source;
    public Sprite minimapIcon;
}
