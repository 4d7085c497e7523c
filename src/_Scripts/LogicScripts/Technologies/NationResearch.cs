using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A nation's technologies (its children) and the factors their levels give.
/// </summary>
public class NationResearch : MonoBehaviour
{
    public List<GameObject> Technologies = new List<GameObject>();

    public float OffensiveFactor
    {
        get { throw new System.NotImplementedException("Research (OffensiveFactor)"); }
    }

    public float DefensiveFactor
    {
        get { throw new System.NotImplementedException("Research (DefensiveFactor)"); }
    }

    public float InfOrgFactor
    {
        get { throw new System.NotImplementedException("Research (InfOrgFactor)"); }
    }

    public float BonusDefForest
    {
        get { throw new System.NotImplementedException("Research (BonusDefForest)"); }
    }

    public float BonusDefPlane
    {
        get { throw new System.NotImplementedException("Research (BonusDefPlane)"); }
    }

    public float BonusDefMountains
    {
        get { throw new System.NotImplementedException("Research (BonusDefMountains)"); }
    }

    public float BonusDefDesert
    {
        get { throw new System.NotImplementedException("Research (BonusDefDesert)"); }
    }

    public T GetTech<T>() where T : Technology
    {
        foreach (GameObject item in this.Technologies)
        {
            T tech = item.GetComponent<T>();
            if (tech != null)
            {
                return tech;
            }
        }
        return null;
    }

    /// <summary>
    /// This nation's instance of the given technology.
    /// </summary>
    public Technology GetTech(Technology tech)
    {
        foreach (GameObject item in this.Technologies)
        {
            Technology own = item.GetComponent<Technology>();
            if (own.GetType() == tech.GetType())
            {
                return own;
            }
        }
        return null;
    }

    public float GetFinalCosts()
    {
        throw new System.NotImplementedException("Research (GetFinalCosts)");
    }
}
