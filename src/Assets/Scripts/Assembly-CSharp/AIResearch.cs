/*
 * Each round turns a share of the nation's money into new research. DoNextRound sets the Money
 * budget, and DoResearch activates random techs while the budget lasts. The share is 0.33, or 0.5
 * with AimHighTechState, or 0.15 with AimLowTechState, which wins if both are present. It drops to
 * 0 during any war, and current research costs are subtracted. Example: an amount of 200 plus
 * production of 100 at a share of 0.5 gives 150, and costs of 100 leave 50.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AIResearch : AIAbstract
{
	public AIResearch()
	{
	}

	public override void DoNextRound()
	{
		float researchShare = 0.33f;
		if (this.GetNation().HasGlobalAim<AimHighTechState>())
		{
			researchShare = 0.5f;
		}
		if (this.GetNation().HasGlobalAim<AimLowTechState>())
		{
			researchShare = 0.15f;
		}
		if (this.GetNation().Diplomacy.CountActiveContracts<ContractWar>() > 0)
		{
			researchShare = 0f;
		}
		Resource money = this.GetNation().ResourceMoney.GetComponent<Resource>();
		this.Money = (money.Amount + money.ProductionPerRound) * researchShare;
		this.Money -= this.GetNation().Research.GetFinalCosts();
		if (this.Money <= 0f)
		{
			return;
		}
		// Military research odds are 90% with only the military aim, 10% with only the economy
		// aim, and 50% otherwise.
		float chanceForMilitary = 0.5f;
		if (this.GetNation().HasGlobalAim<AimMilitaryPower>() && !this.GetNation().HasGlobalAim<AimEconomyPower>())
		{
			chanceForMilitary = 0.9f;
		}
		if (!this.GetNation().HasGlobalAim<AimMilitaryPower>() && this.GetNation().HasGlobalAim<AimEconomyPower>())
		{
			chanceForMilitary = 0.1f;
		}
		this.DoResearch(chanceForMilitary);
	}

	private void DoResearch(float chanceForMilitary)
	{
		List<Technology> militaryTechs = new List<Technology>();
		List<Technology> economyTechs = new List<Technology>();
		militaryTechs.Add(this.GetNation().Research.GetTech<TechInfantry>());
		militaryTechs.Add(this.GetNation().Research.GetTech<TechVehicles>());
		militaryTechs.Add(this.GetNation().Research.GetTech<TechMilitaryEdTraining>());
		militaryTechs.Add(this.GetNation().Research.GetTech<TechSupplySystem>());
		militaryTechs.Add(this.GetNation().Research.GetTech<TechOffensive>());
		militaryTechs.Add(this.GetNation().Research.GetTech<TechDefensive>());
		militaryTechs.Add(this.GetNation().Research.GetTech<TechDefPlane>());
		militaryTechs.Add(this.GetNation().Research.GetTech<TechDefForest>());
		militaryTechs.Add(this.GetNation().Research.GetTech<TechDefMountains>());
		militaryTechs.Add(this.GetNation().Research.GetTech<TechDefDesert>());
		militaryTechs.Add(this.GetNation().Research.GetTech<TechCamouflage>());
		militaryTechs.Add(this.GetNation().Research.GetTech<TechICBM>());
		economyTechs.Add(this.GetNation().Research.GetTech<TechEarlyIndustry>());
		economyTechs.Add(this.GetNation().Research.GetTech<TechAdvancedIndustry>());
		economyTechs.Add(this.GetNation().Research.GetTech<TechMetal>());
		economyTechs.Add(this.GetNation().Research.GetTech<TechOil>());
		economyTechs.Add(this.GetNation().Research.GetTech<TechMaterial>());
		// Active, locked and maxed techs are dropped from both pools; copies are iterated so
		// removal is allowed.
		foreach (Technology technology in new List<Technology>(economyTechs))
		{
			if (technology.Active || technology.Locked || technology.Level == technology.MaxLevel)
			{
				economyTechs.Remove(technology);
			}
		}
		foreach (Technology technology in new List<Technology>(militaryTechs))
		{
			if (technology.Active || technology.Locked || technology.Level == technology.MaxLevel)
			{
				militaryTechs.Remove(technology);
			}
		}
		// Each pass rolls a branch and falls back to the other pool when one is empty. The loop
		// ends when money runs out or both pools are empty.
		while (this.Money > 0f)
		{
			Technology chosen = null;
			if (UnityEngine.Random.Range(0f, 1f) < chanceForMilitary)
			{
				if (militaryTechs.Count > 0)
				{
					chosen = militaryTechs[UnityEngine.Random.Range(0, militaryTechs.Count)];
				}
				else if (economyTechs.Count > 0)
				{
					chosen = economyTechs[UnityEngine.Random.Range(0, economyTechs.Count)];
				}
			}
			else if (economyTechs.Count > 0)
			{
				chosen = economyTechs[UnityEngine.Random.Range(0, economyTechs.Count)];
			}
			else if (militaryTechs.Count > 0)
			{
				chosen = militaryTechs[UnityEngine.Random.Range(0, militaryTechs.Count)];
			}
			if (chosen == null)
			{
				break;
			}
			// An unaffordable tech is skipped, not waited for. The chosen tech leaves its pool
			// either way, so each tech is tried at most once per round.
			if (this.Money >= chosen.MoneyCostsPerRound)
			{
				chosen.Active = true;
				this.Money -= chosen.MoneyCostsPerRound;
			}
			if (economyTechs.Contains(chosen))
			{
				economyTechs.Remove(chosen);
			}
			if (militaryTechs.Contains(chosen))
			{
				militaryTechs.Remove(chosen);
			}
		}
	}

	/// <summary>
	/// Budget left this round, recomputed by each DoNextRound.
	/// </summary>
	private float Money;
}
