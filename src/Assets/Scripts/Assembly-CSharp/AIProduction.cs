using System;
using System.Collections.Generic;
using UnityEngine;

public class AIProduction : AIAbstract
{
	private void UpdateMaxSupplyIP()
	{
		float num = 0.5f;
		if (this.GetNation().HasGlobalAim<AimEconomyPower>())
		{
			num = 0.25f;
		}
		if (this.GetNation().HasGlobalAim<AimMilitaryPower>())
		{
			num = 0.75f;
		}
		if (this.GetNation().HasGlobalAim<AimMilitaryPower>() && this.GetNation().HasGlobalAim<AimEconomyPower>())
		{
			num = 0.5f;
		}
		this.MaxPossibleSupplyIP = this.GetNation().Industry.GetPossibleSupplyIP() * num;
		this.MaxPossibleOilSupplyIP = this.GetNation().Industry.GetPossibleOilSupplyIP() * num;
		LocalAimDefendAgainst[] components = this.GetNation().GetComponents<LocalAimDefendAgainst>();
		for (int i = 0; i < components.Length; i++)
		{
			LocalAimDefendAgainst component = components[i];
			float num2 = this.GetMainAI().GuessArmyOrgAlliance(component.TargetNation);
			if (num2 > this.GetMainAI().GuessArmyOrgAlliance(this.GetNation()))
			{
				float num3 = this.GetMainAI().GuessArmySupplyUsageAlliance(component.TargetNation) * 1.2f;
				if (num3 > this.MaxPossibleSupplyIP)
				{
					this.MaxPossibleSupplyIP = num3;
				}
			}
		}
		LocalAimConquer[] components2 = this.GetNation().GetComponents<LocalAimConquer>();
		for (int j = 0; j < components2.Length; j++)
		{
			LocalAimConquer component2 = components2[j];
			float num4 = this.GetMainAI().GuessArmyOrgAlliance(component2.TargetNation);
			if (num4 > this.GetMainAI().GuessArmyOrgAlliance(this.GetNation()))
			{
				float num5 = this.GetMainAI().GuessArmySupplyUsageAlliance(component2.TargetNation) * 1.2f;
				if (num5 > this.MaxPossibleSupplyIP)
				{
					this.MaxPossibleSupplyIP = num5;
				}
			}
		}
		foreach (ContractWar contractWar in this.GetNation().Diplomacy.GetActiveContracts<ContractWar>())
		{
			foreach (Nation nation in contractWar.Members)
			{
				if (!(nation == this.GetNation()))
				{
					float num6 = this.GetMainAI().GuessArmyOrgAlliance(nation);
					if (num6 > this.GetMainAI().GuessArmyOrgAlliance(this.GetNation()))
					{
						float num7 = this.GetMainAI().GuessArmySupplyUsageAlliance(nation) * 1.2f;
						if (num7 > this.MaxPossibleSupplyIP)
						{
							this.MaxPossibleSupplyIP = num7;
						}
					}
				}
			}
		}
		this.MaxPossibleSupplyIP = Mathf.Clamp(this.MaxPossibleSupplyIP, 0f, this.GetNation().Industry.GetPossibleSupplyIP() * 0.8f);
		this.MaxPossibleOilSupplyIP = Mathf.Clamp(this.MaxPossibleOilSupplyIP, 0f, this.MaxPossibleSupplyIP);
	}

	private void MarkCorpsForSuspension()
	{
		foreach (Corps corps in new List<Corps>(this.DivsToSuspend.Keys))
		{
			if (this.DivsToSuspend.ContainsKey(corps))
			{
				this.DivsToSuspend[corps]--;
			}
		}
		float num2 = Mathf.Max(this.GetNation().Industry.GetNeededSuppliesIP(), this.MaxPossibleSupplyIP);
		float num3 = Mathf.Max(this.GetNation().Industry.GetNeededOilSuppliesIP(), this.MaxPossibleOilSupplyIP);
		List<Division> list = null;
		if (num2 > this.MaxPossibleSupplyIP)
		{
			float num4 = num2 - this.MaxPossibleSupplyIP;
			list = WorldController.Instance.GetDivisionsOf(this.GetNation());
			while (num4 > 0f)
			{
				bool flag = false;
				foreach (Division division in list)
				{
					if (division != null && division.SupplyUsage > 0f && !division.GetCorps().IsInBattle() && division.GetCorps().GetPlace().OwnedBy == this.GetNation())
					{
						list.Remove(division);
						this.MarkDivForSuspension(division);
						num4 -= division.SupplyUsage;
						num2 -= division.SupplyUsage;
						if (division.UsesOil)
						{
							num3 -= division.SupplyUsage;
						}
						flag = true;
						break;
					}
				}
				if (!flag)
				{
					break;
				}
			}
		}
		if (num3 > this.MaxPossibleOilSupplyIP)
		{
			float num5 = num3 - this.MaxPossibleOilSupplyIP;
			list = WorldController.Instance.GetDivisionsOf(this.GetNation());
			while (num5 > 0f)
			{
				bool flag2 = false;
				foreach (Division division2 in list)
				{
					if (division2 != null && division2.UsesOil && division2.SupplyUsage > 0f && !division2.GetCorps().IsInBattle() && division2.GetCorps().GetPlace().OwnedBy == this.GetNation())
					{
						list.Remove(division2);
						this.MarkDivForSuspension(division2);
						num5 -= division2.SupplyUsage;
						flag2 = true;
						break;
					}
				}
				if (!flag2)
				{
					break;
				}
			}
		}
	}

	private void BuildICBMs()
	{
		if (UnityEngine.Random.Range(0f, 1f) >= 0.5f)
		{
			return;
		}
		Buildable component = this.GetNation().Production.PrefabICBM.GetComponent<Buildable>();
		if (component.Locked)
		{
			return;
		}
		bool flag = false;
		foreach (GameObject gameObject in this.GetNation().Production.CurrentlyBuilding)
		{
			if (gameObject.GetComponent<Buildable>().BuildName == component.BuildName)
			{
				flag = true;
				break;
			}
		}
		if (!flag && this.GetNation().Production.CanAfford(component))
		{
			this.GetNation().Production.BuildElse(component);
		}
	}

	private void BuildDivisions()
	{
		float neededSuppliesIP = this.GetNation().Industry.GetNeededSuppliesIP();
		float neededOilSuppliesIP = this.GetNation().Industry.GetNeededOilSuppliesIP();
		if (neededSuppliesIP >= this.MaxPossibleSupplyIP)
		{
			return;
		}
		float freeIP = this.GetFreeIP();
		float num = 0f;
		num = freeIP * 0.5f;
		if (this.GetNation().HasGlobalAim<AimMilitaryPower>() && !this.GetNation().HasGlobalAim<AimEconomyPower>())
		{
			num = freeIP * 0.75f;
		}
		if (this.GetNation().HasGlobalAim<AimEconomyPower>() && !this.GetNation().HasGlobalAim<AimMilitaryPower>())
		{
			num = freeIP * 0.25f;
		}
		if (this.GetNation().HasGlobalAim<AimEconomyPower>() && this.GetNation().HasGlobalAim<AimMilitaryPower>())
		{
			num = freeIP * 0.5f;
		}
		List<Division> list = null;
		List<Division> list2 = null;
		foreach (GameObject gameObject in this.GetNation().Production.BuildableDivisions)
		{
			if (!gameObject.GetComponent<Buildable>().Locked)
			{
				if (!gameObject.GetComponent<Division>().HardTarget)
				{
					if (list == null)
					{
						list = new List<Division>();
					}
					list.Add(gameObject.GetComponent<Division>());
				}
				else
				{
					if (list2 == null)
					{
						list2 = new List<Division>();
					}
					list2.Add(gameObject.GetComponent<Division>());
				}
			}
		}
		float num2 = 0f;
		float num3 = 0f;
		foreach (GameObject gameObject2 in this.GetNation().Production.CurrentlyBuilding)
		{
			if (gameObject2.GetComponent<Division>() != null)
			{
				num2 += gameObject2.GetComponent<Division>().SupplyUsage;
				if (gameObject2.GetComponent<Division>().UsesOil)
				{
					num3 += gameObject2.GetComponent<Division>().SupplyUsage;
				}
			}
		}
		foreach (GameObject gameObject3 in this.GetNation().Production.PlacableDivisions)
		{
			num2 += gameObject3.GetComponent<Division>().SupplyUsage;
			if (gameObject3.GetComponent<Division>().UsesOil)
			{
				num3 += gameObject3.GetComponent<Division>().SupplyUsage;
			}
		}
		List<Division> list3 = null;
		while (num > 0f && neededSuppliesIP + num2 < this.MaxPossibleSupplyIP)
		{
			list3 = list;
			if (this.GetMainAI().Char_ArmyType_Infanterist && !this.GetMainAI().Char_ArmyType_Motorized)
			{
				list3 = list;
			}
			if (neededOilSuppliesIP + num3 < this.MaxPossibleOilSupplyIP)
			{
				if (this.GetMainAI().Char_ArmyType_Motorized && !this.GetMainAI().Char_ArmyType_Infanterist)
				{
					if (UnityEngine.Random.Range(0f, 1f) <= 0.75f)
					{
						list3 = list2;
					}
					else
					{
						list3 = list;
					}
				}
				if (!this.GetMainAI().Char_ArmyType_Motorized && !this.GetMainAI().Char_ArmyType_Infanterist)
				{
					if (UnityEngine.Random.Range(0f, 1f) <= 0.33f)
					{
						list3 = list2;
					}
					else
					{
						list3 = list;
					}
				}
			}
			if (list3 == null || list3.Count == 0)
			{
				break;
			}
			list3 = new List<Division>(list3);
			List<Division> list4 = new List<Division>();
			foreach (Division division in new List<Division>(list3))
			{
				if (division.AI_Standard_Div)
				{
					list4.Add(division);
					list3.Remove(division);
				}
				if (division.AI_Never_Build)
				{
					list3.Remove(division);
				}
			}
			Division division2 = null;
			if (UnityEngine.Random.Range(0f, 1f) < 0.75f && list4.Count > 0)
			{
				division2 = list4[UnityEngine.Random.Range(0, list4.Count)];
			}
			else if (list3.Count > 0)
			{
				division2 = list3[UnityEngine.Random.Range(0, list3.Count)];
			}
			else if (list4.Count > 0)
			{
				division2 = list4[UnityEngine.Random.Range(0, list4.Count)];
			}
			if (division2 != null)
			{
				if (!this.GetNation().Production.CanAfford(division2.GetComponent<Buildable>()))
				{
					break;
				}
				this.GetNation().Production.BuildDivision(division2);
				num2 += division2.SupplyUsage;
				if (division2.UsesOil)
				{
					num3 += division2.SupplyUsage;
				}
				num -= division2.GetComponent<Buildable>().CostsIndustryPerRound;
			}
			else
			{
				break;
			}
		}
	}

	private float GetFreeIP()
	{
		Resource component = this.GetNation().ResourceIndustry.GetComponent<Resource>();
		AIIndustry component2 = base.GetComponent<AIIndustry>();
		float num = component.Amount - component2.GetNextSuppliesIP();
		num -= this.GetNation().Industry.GetNeededProductionIP();
		return num;
	}

	private void BuildEnhancements()
	{
		List<Province> list = null;
		float num = this.GetFreeIP();
		if (num > 0f)
		{
			list = WorldController.Instance.GetOwnedAndControlledProvinces(this.GetNation());
		}
		if (num > 0f && list.Count > 0)
		{
			List<Province> controlledBorderProvinces_Internal = this.GetMainAI().GetControlledBorderProvinces_Internal(false);
			while (num > 0f)
			{
				int num2 = 3;
				Province province = list[UnityEngine.Random.Range(0, list.Count)];
				if (controlledBorderProvinces_Internal.Contains(province))
				{
					num2 = 4;
				}
				int num3 = 0;
				int num4 = 0;
				int num5 = 0;
				int num6 = 0;
				foreach (GameObject gameObject in this.GetNation().Production.CurrentlyBuilding)
				{
					ProvinceEnhancement component = gameObject.GetComponent<ProvinceEnhancement>();
					if (component != null)
					{
						Buildable component2 = component.GetComponent<Buildable>();
						if (component2.LinkedEnhancement == province.EnhancementCS)
						{
							num3++;
						}
						if (component2.LinkedEnhancement == province.EnhancementIndustry)
						{
							num4++;
						}
						if (component2.LinkedEnhancement == province.EnhancementMaterial)
						{
							num5++;
						}
						if (component2.LinkedEnhancement == province.EnhancementFortress)
						{
							num6++;
						}
					}
				}
				int num7 = UnityEngine.Random.Range(0, num2);
				if (province.EnhancementCS.Level + num3 < province.EnhancementCS.MaxLevel && num7 == 0 && this.GetNation().Production.CanAfford(province.EnhancementCS.GetComponent<Buildable>()))
				{
					this.GetNation().Production.BuildEnhancement(province.EnhancementCS);
					num -= province.EnhancementCS.GetComponent<Buildable>().CostsIndustryPerRound;
				}
				else if (province.EnhancementIndustry.Level + num4 < province.EnhancementIndustry.MaxLevel && num7 == 1 && this.GetNation().Production.CanAfford(province.EnhancementIndustry.GetComponent<Buildable>()))
				{
					this.GetNation().Production.BuildEnhancement(province.EnhancementIndustry);
					num -= province.EnhancementIndustry.GetComponent<Buildable>().CostsIndustryPerRound;
				}
				else if (province.EnhancementMaterial.Level + num5 < province.EnhancementMaterial.MaxLevel && num7 == 2 && this.GetNation().Production.CanAfford(province.EnhancementMaterial.GetComponent<Buildable>()))
				{
					this.GetNation().Production.BuildEnhancement(province.EnhancementMaterial);
					num -= province.EnhancementMaterial.GetComponent<Buildable>().CostsIndustryPerRound;
				}
				else if (province.EnhancementFortress.Level + num6 < province.EnhancementFortress.MaxLevel && num7 == 3 && this.GetNation().Production.CanAfford(province.EnhancementFortress.GetComponent<Buildable>()))
				{
					this.GetNation().Production.BuildEnhancement(province.EnhancementFortress);
					num -= province.EnhancementFortress.GetComponent<Buildable>().CostsIndustryPerRound;
				}
				else
				{
					break;
				}
			}
		}
	}

	private void MarkDivForSuspension(Division div)
	{
		if (!this.DivsToSuspend.ContainsKey(div.GetCorps()))
		{
			this.DivsToSuspend.Add(div.GetCorps(), 2);
			return;
		}
		this.DivsToSuspend[div.GetCorps()] = 2;
	}

	private void SuspendCorps()
	{
		foreach (Corps corps in new List<Corps>(this.DivsToSuspend.Keys))
		{
			if (this.DivsToSuspend.ContainsKey(corps) && this.DivsToSuspend[corps] <= 0)
			{
				if (corps != null && !corps.IsInBattle())
				{
					MilitaryController.Instance.SuspendCorps(corps);
				}
				this.DivsToSuspend.Remove(corps);
			}
		}
	}

	public AIProduction()
	{
	}

	public override void Init()
	{
		this.DivsToSuspend = new Dictionary<Corps, int>();
	}

	public override void DoNextRound()
	{
		base.DoNextRound();
		this.UpdateMaxSupplyIP();
		this.MarkCorpsForSuspension();
		this.SuspendCorps();
		this.BuildICBMs();
		this.BuildDivisions();
		this.BuildEnhancements();
	}

	private List<Province> controlledBorderProvs;

	private Dictionary<Corps, int> DivsToSuspend;

	private float MaxPossibleSupplyIP;

	private float MaxPossibleOilSupplyIP;
}
