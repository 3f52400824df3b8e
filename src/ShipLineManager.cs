/*
 * Awake instantiates every line prefab under this object and maps each id to the ShipLineList
 * component on the instance. Lookups hand out that component's list of Transforms, and an unknown
 * id gives null.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
[System.Serializable]
public class LineData
{
    public ELine id;
    public GameObject src;
}
public class ShipLineManager : MonoBehaviour
{
    public static ShipLineManager Instance;
    [SerializeField]
    private List<LineData> lineList;
    private Dictionary<ELine, ShipLineList> lineDic = new Dictionary<ELine, ShipLineList>();
    private void Awake()
    {
        Instance = this;
        foreach (LineData d in lineList)
        {
            GameObject go = Instantiate(d.src, transform);
            ShipLineList shipLineList = go.GetComponent<ShipLineList>();
            // A repeated id in lineList makes Add throw and stops the remaining instantiation.
            lineDic.Add(d.id, shipLineList);
        }
    }

    public List<Transform> GetLineData(ELine lineType)
    {
        if (lineDic.ContainsKey(lineType))
        {
            return lineDic[lineType].lineList;
        }
        else
        {
            return null;
        }
    }

    public List<Transform> GetRandomLineData()
    {
        // Random.Range with ints excludes the maximum, so the result is 0..Count-1. With an empty
        // list it returns 0, and indexing lineList then throws.
        int random = Random.Range(0, lineList.Count);
        return lineDic[lineList[random].id].lineList;
    }
}
