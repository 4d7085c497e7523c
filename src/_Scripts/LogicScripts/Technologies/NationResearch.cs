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
        get { return 1 + this.GetBonus<TechOffensive>(); }
    }

    public float DefensiveFactor
    {
        get { return 1 + this.GetBonus<TechDefensive>() + this.GetBonus<TechCamouflage>(); }
    }

    public float InfOrgFactor
    {
        get { return 1 + this.GetBonus<TechMilitaryEdTraining>(); }
    }

    public float BonusDefForest
    {
        get { return this.GetBonus<TechDefForest>(); }
    }

    public float BonusDefPlane
    {
        get { return this.GetBonus<TechDefPlane>(); }
    }

    public float BonusDefMountains
    {
        get { return this.GetBonus<TechDefMountains>(); }
    }

    public float BonusDefDesert
    {
        get { return this.GetBonus<TechDefDesert>(); }
    }

    /// <summary>
    /// The bonus that the technology's levels give: its level times the bonus of one level.
    /// </summary>
    public float GetBonus<T>() where T : Technology
    {
        T tech = this.GetTech<T>();
        return tech.Level * tech.GetComponent<TechWithBonus>().Bonus;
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

    /// <summary>
    /// The money that the technologies being researched cost per round.
    /// </summary>
    public float GetFinalCosts()
    {
        float costs = 0;
        foreach (GameObject item in this.Technologies)
        {
            Technology tech = item.GetComponent<Technology>();
            if (tech.Active)
            {
                costs += tech.MoneyCostsPerRound;
            }
        }
        return costs;
    }

    void Start()
    {
        foreach (GameObject item in this.Technologies)
        {
            item.GetComponent<Technology>().Init();
        }
    }

    /// <summary>
    /// Unlocks the technologies whose prerequisites are met, then researches the active ones; a level reached takes effect.
    /// </summary>
    public void DoNextRound()
    {
        foreach (GameObject item in this.Technologies)
        {
            item.GetComponent<Technology>().UpdateLockedState();
        }
        foreach (GameObject item in this.Technologies)
        {
            Technology tech = item.GetComponent<Technology>();
            int level = tech.Level;
            tech.DoNextRound();
            if (tech.Level > level)
            {
                tech.ActivateEffects();
            }
        }
    }
}
