using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A nation's figures over the game, shown by PopupStats: one entry per round in each history.
/// </summary>
public class Statistics : MonoBehaviour
{
    public float Rating;
    public List<float> RatingHistory = new List<float>();
    public List<int> ProvincesHistory = new List<int>();
    public List<int> DivisionsHistory = new List<int>();
    public List<float> IndustryHistory = new List<float>();

    /// <summary>
    /// Rates the nation by its provinces, its army, its industry and its technologies' levels, and records the round.
    /// </summary>
    public void UpdateRating()
    {
        Nation nation = this.GetComponent<Nation>();
        int provinces = WorldController.Instance.CountOwnedProvinces(nation);
        int divisions = WorldController.Instance.CountDivisionsOf(nation);
        float industry = nation.ResourceIndustry.GetComponent<Resource>().Amount;
        int levels = 0;
        foreach (GameObject item in nation.Research.Technologies)
        {
            levels += item.GetComponent<Technology>().Level;
        }
        this.Rating = provinces * 10 + divisions * 5 + industry * 2 + levels * 3;
        this.RatingHistory.Add(this.Rating);
        this.ProvincesHistory.Add(provinces);
        this.DivisionsHistory.Add(divisions);
        this.IndustryHistory.Add(industry);
    }
}
