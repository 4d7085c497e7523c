/*
 * Runs a nation's build queue. Build takes a buildable's resource costs at once and queues a copy
 * of it under this object. DoNextRound spends the round's production industry on the queue in
 * order, and finished copies become placeable divisions, enhancement levels or ready ICBMs.
 * AbortBuilding refunds the costs. The component must be a child of the Nation object.
 */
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

    /// <summary>
    /// The finished ICBMs that wait for a target.
    /// </summary>
    public int ReadyICBMs;

    private Nation GetNation()
    {
        return this.transform.parent.GetComponent<Nation>();
    }

    public bool CanAfford(Buildable buildable)
    {
        Nation nation = this.GetNation();
        // Industry per round is not part of this check; DoNextRound spends it later.
        return nation.ResourceMetal.GetComponent<Resource>().Amount >= buildable.CostsMetal
            && nation.ResourceOil.GetComponent<Resource>().Amount >= buildable.CostsOil
            && nation.ResourceMaterial.GetComponent<Resource>().Amount >= buildable.CostsMaterial
            && nation.ResourceMoney.GetComponent<Resource>().Amount >= buildable.CostsMoney
            && nation.ResourceManpower.GetComponent<Resource>().Amount >= buildable.CostsManpower;
    }

    public void BuildDivision(Division division)
    {
        this.Build(division.GetComponent<Buildable>());
    }

    public void BuildElse(Buildable buildable)
    {
        this.Build(buildable);
    }

    public void BuildEnhancement(ProvinceEnhancement enhancement)
    {
        // Build returns the queued copy, so the link is set on that copy and not on the template.
        this.Build(enhancement.GetComponent<Buildable>()).LinkedEnhancement = enhancement;
    }

    /// <summary>
    /// Takes the costs and queues a copy of the buildable.
    /// </summary>
    private Buildable Build(Buildable buildable)
    {
        this.Pay(buildable, -1);
        GameObject building = Instantiate(buildable.gameObject);
        building.transform.SetParent(this.transform);
        Buildable queued = building.GetComponent<Buildable>();
        queued.RoundsLeft = queued.RoundsToBuild;
        this.CurrentlyBuilding.Add(building);
        return queued;
    }

    /// <summary>
    /// Adds sign times each cost: for the Tank costs of 15 metal, 10 oil, 5 material, 20 money and
    /// 8 manpower, a sign of -1 takes exactly those amounts and +1 returns them.
    /// </summary>
    private void Pay(Buildable buildable, float sign)
    {
        Nation nation = this.GetNation();
        nation.ResourceMetal.GetComponent<Resource>().Amount += sign * buildable.CostsMetal;
        nation.ResourceOil.GetComponent<Resource>().Amount += sign * buildable.CostsOil;
        nation.ResourceMaterial.GetComponent<Resource>().Amount += sign * buildable.CostsMaterial;
        nation.ResourceMoney.GetComponent<Resource>().Amount += sign * buildable.CostsMoney;
        nation.ResourceManpower.GetComponent<Resource>().Amount += sign * buildable.CostsManpower;
    }

    public void AbortBuilding(GameObject building)
    {
        // The full costs come back however many rounds were already built.
        this.Pay(building.GetComponent<Buildable>(), 1);
        this.CurrentlyBuilding.Remove(building);
        Destroy(building);
    }

    /// <summary>
    /// Advances the builds in order while the industry given to production pays for them; finishes those that are done.
    /// </summary>
    public void DoNextRound()
    {
        float industry = this.GetNation().Industry.GetProductionIP();
        // Iterates over a copy because finished builds are removed from CurrentlyBuilding inside
        // the loop.
        foreach (GameObject building in new List<GameObject>(this.CurrentlyBuilding))
        {
            Buildable buildable = building.GetComponent<Buildable>();
            if (buildable.CostsIndustryPerRound > industry)
            {
                // The queue is strict. With 5 industry, a tank at 4 per round leaves 1, so an
                // infantry needing 2 behind it waits even though it alone would fit.
                break;
            }
            industry -= buildable.CostsIndustryPerRound;
            buildable.RoundsLeft--;
            if (buildable.RoundsLeft > 0)
            {
                continue;
            }
            this.CurrentlyBuilding.Remove(building);
            if (building.GetComponent<Division>() != null)
            {
                // Finished divisions are kept alive for placing, not destroyed.
                this.PlacableDivisions.Add(building);
                continue;
            }
            if (buildable.LinkedEnhancement != null)
            {
                buildable.LinkedEnhancement.LevelUp();
            }
            else
            {
                // Any finished build that is neither a division nor linked to an enhancement
                // counts as an ICBM.
                this.ReadyICBMs++;
            }
            Destroy(building);
        }
    }
}
