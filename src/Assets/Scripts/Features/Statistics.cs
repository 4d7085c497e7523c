using UnityEngine;

/// <summary>
/// A nation's rating over the game, shown by PopupStats.
/// </summary>
public class Statistics : MonoBehaviour
{
    public float Rating;

    /// <summary>
    /// Rates the nation by its provinces, its army, its industry and its technologies' levels.
    /// </summary>
    public void UpdateRating()
    {
        Nation nation = this.GetComponent<Nation>();
        int provinces = WorldController.Instance.CountOwnedProvinces(nation);
        int divisions = WorldController.Instance.CountDivisionsOf(nation);
        float industry = nation.ResourceIndustry.GetComponent<Resource>().Amount;
        int levels = 0;
        foreach (GameObject technology in nation.Research.Technologies)
        {
            levels += technology.GetComponent<Technology>().Level;
        }
        // 12 provinces, 4 divisions, industry 30 and 10 levels give 120 + 20 + 60 + 30 = 230.
        this.Rating = provinces * 10 + divisions * 5 + industry * 2 + levels * 3;
    }
}
