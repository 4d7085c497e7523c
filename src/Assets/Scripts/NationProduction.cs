using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A nation's build queue: the divisions and other buildables it can build, builds and has built.
/// </summary>
public class NationProduction : MonoBehaviour
{
    public List<GameObject> BuildableDivisions = new List<GameObject>();
    public List<GameObject> CurrentlyBuilding = new List<GameObject>();
    public List<GameObject> PlacableDivisions = new List<GameObject>();
    public GameObject PrefabICBM;

    public bool CanAfford(Buildable buildable)
    {
        throw new System.NotImplementedException("Production (CanAfford)");
    }

    public void BuildDivision(Division division)
    {
        throw new System.NotImplementedException("Production (BuildDivision)");
    }

    public void BuildElse(Buildable buildable)
    {
        throw new System.NotImplementedException("Production (BuildElse)");
    }

    public void BuildEnhancement(ProvinceEnhancement enhancement)
    {
        throw new System.NotImplementedException("Production (BuildEnhancement)");
    }

    public void AbortBuilding(GameObject building)
    {
        throw new System.NotImplementedException("Production (AbortBuilding)");
    }
}
