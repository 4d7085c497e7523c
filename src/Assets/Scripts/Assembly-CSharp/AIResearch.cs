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
		float num = 0.33f;
		if (this.GetNation().HasGlobalAim<AimHighTechState>())
		{
			num = 0.5f;
		}
		if (this.GetNation().HasGlobalAim<AimLowTechState>())
		{
			num = 0.15f;
		}
		if (this.GetNation().Diplomacy.CountActiveContracts<ContractWar>() > 0)
		{
			num = 0f;
		}
		Resource component = this.GetNation().ResourceMoney.GetComponent<Resource>();
		this.Money = (component.Amount + component.ProductionPerRound) * num;
		this.Money -= this.GetNation().Research.GetFinalCosts();
		if (this.Money <= 0f)
		{
			return;
		}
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
		List<Technology> list = new List<Technology>();
		List<Technology> list2 = new List<Technology>();
		list.Add(this.GetNation().Research.GetTech<TechInfantry>());
		list.Add(this.GetNation().Research.GetTech<TechVehicles>());
		list.Add(this.GetNation().Research.GetTech<TechMilitaryEdTraining>());
		list.Add(this.GetNation().Research.GetTech<TechSupplySystem>());
		list.Add(this.GetNation().Research.GetTech<TechOffensive>());
		list.Add(this.GetNation().Research.GetTech<TechDefensive>());
		list.Add(this.GetNation().Research.GetTech<TechDefPlane>());
		list.Add(this.GetNation().Research.GetTech<TechDefForest>());
		list.Add(this.GetNation().Research.GetTech<TechDefMountains>());
		list.Add(this.GetNation().Research.GetTech<TechDefDesert>());
		list.Add(this.GetNation().Research.GetTech<TechCamouflage>());
		list.Add(this.GetNation().Research.GetTech<TechICBM>());
		list2.Add(this.GetNation().Research.GetTech<TechEarlyIndustry>());
		list2.Add(this.GetNation().Research.GetTech<TechAdvancedIndustry>());
		list2.Add(this.GetNation().Research.GetTech<TechMetal>());
		list2.Add(this.GetNation().Research.GetTech<TechOil>());
		list2.Add(this.GetNation().Research.GetTech<TechMaterial>());
		foreach (Technology technology in new List<Technology>(list2))
		{
			if (technology.Active || technology.Locked || technology.Level == technology.MaxLevel)
			{
				list2.Remove(technology);
			}
		}
		foreach (Technology technology2 in new List<Technology>(list))
		{
			if (technology2.Active || technology2.Locked || technology2.Level == technology2.MaxLevel)
			{
				list.Remove(technology2);
			}
		}
		while (this.Money > 0f)
		{
			Technology technology3 = null;
			if (UnityEngine.Random.Range(0f, 1f) < chanceForMilitary)
			{
				if (list.Count > 0)
				{
					technology3 = list[UnityEngine.Random.Range(0, list.Count)];
				}
				else if (list2.Count > 0)
				{
					technology3 = list2[UnityEngine.Random.Range(0, list2.Count)];
				}
			}
			else if (list2.Count > 0)
			{
				technology3 = list2[UnityEngine.Random.Range(0, list2.Count)];
			}
			else if (list.Count > 0)
			{
				technology3 = list[UnityEngine.Random.Range(0, list.Count)];
			}
			if (!(technology3 != null))
			{
				break;
			}
			if (this.Money >= technology3.MoneyCostsPerRound)
			{
				technology3.Active = true;
				this.Money -= technology3.MoneyCostsPerRound;
			}
			if (list2.Contains(technology3))
			{
				list2.Remove(technology3);
			}
			if (list.Contains(technology3))
			{
				list.Remove(technology3);
			}
		}
	}

	private float Money;
}
