/*
 * Plans a nation's production each round. DoNextRound first caps how much industry may go to army
 * supplies. It then marks corps, and later suspends them, when supply needs exceed that cap.
 * Finally it queues an ICBM, new divisions and province enhancements from the industry left over.
 * UpdateMaxSupplyIP sets MaxPossibleSupplyIP and MaxPossibleOilSupplyIP, and both the suspension
 * step and the division step read them, so that call must come first. CorpsToSuspend carries
 * countdowns from round to round, and Init must create it before the first round.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AIProduction : AIAbstract
{
	/// <summary>
	/// Sets both supply caps from the nation's global aims, raises the general cap to outmatch any
	/// stronger foe, then bounds it. Example: possible supply IP 100 with only AimMilitaryPower
	/// gives 75; a stronger enemy alliance using 70 gives 84, which the final clamp cuts to 80.
	/// </summary>
	private void UpdateMaxSupplyIP()
	{
		float supplyShare = 0.5f;
		if (this.GetNation().HasGlobalAim<AimEconomyPower>())
		{
			supplyShare = 0.25f;
		}
		if (this.GetNation().HasGlobalAim<AimMilitaryPower>())
		{
			supplyShare = 0.75f;
		}
		// Both aims together restore the 0.5 default and override the single-aim branches above.
		if (this.GetNation().HasGlobalAim<AimMilitaryPower>() && this.GetNation().HasGlobalAim<AimEconomyPower>())
		{
			supplyShare = 0.5f;
		}
		this.MaxPossibleSupplyIP = this.GetNation().Industry.GetPossibleSupplyIP() * supplyShare;
		this.MaxPossibleOilSupplyIP = this.GetNation().Industry.GetPossibleOilSupplyIP() * supplyShare;
		// A defend aim raises the cap only when its target's alliance has more estimated
		// organisation than ours. The cap then grows to 1.2 times that alliance's estimated supply
		// usage. The oil cap is never raised by these checks.
		LocalAimDefendAgainst[] defendAims = this.GetNation().GetComponents<LocalAimDefendAgainst>();
		for (int i = 0; i < defendAims.Length; i++)
		{
			LocalAimDefendAgainst defendAim = defendAims[i];
			float enemyOrg = this.GetMainAI().GuessArmyOrgAlliance(defendAim.TargetNation);
			if (enemyOrg > this.GetMainAI().GuessArmyOrgAlliance(this.GetNation()))
			{
				float enemySupplyUsage = this.GetMainAI().GuessArmySupplyUsageAlliance(defendAim.TargetNation) * 1.2f;
				if (enemySupplyUsage > this.MaxPossibleSupplyIP)
				{
					this.MaxPossibleSupplyIP = enemySupplyUsage;
				}
			}
		}
		LocalAimConquer[] conquerAims = this.GetNation().GetComponents<LocalAimConquer>();
		for (int j = 0; j < conquerAims.Length; j++)
		{
			LocalAimConquer conquerAim = conquerAims[j];
			float targetOrg = this.GetMainAI().GuessArmyOrgAlliance(conquerAim.TargetNation);
			if (targetOrg > this.GetMainAI().GuessArmyOrgAlliance(this.GetNation()))
			{
				float targetSupplyUsage = this.GetMainAI().GuessArmySupplyUsageAlliance(conquerAim.TargetNation) * 1.2f;
				if (targetSupplyUsage > this.MaxPossibleSupplyIP)
				{
					this.MaxPossibleSupplyIP = targetSupplyUsage;
				}
			}
		}
		// Enemies at war are handled like aim targets; the member list includes this nation
		// itself, hence the check below.
		foreach (ContractWar contractWar in this.GetNation().Diplomacy.GetActiveContracts<ContractWar>())
		{
			foreach (Nation enemy in contractWar.Members)
			{
				if (enemy != this.GetNation())
				{
					float enemyOrg = this.GetMainAI().GuessArmyOrgAlliance(enemy);
					if (enemyOrg > this.GetMainAI().GuessArmyOrgAlliance(this.GetNation()))
					{
						float enemySupplyUsage = this.GetMainAI().GuessArmySupplyUsageAlliance(enemy) * 1.2f;
						if (enemySupplyUsage > this.MaxPossibleSupplyIP)
						{
							this.MaxPossibleSupplyIP = enemySupplyUsage;
						}
					}
				}
			}
		}
		// The general cap may never exceed 80% of possible supply IP, and the oil cap never
		// exceeds the general cap.
		this.MaxPossibleSupplyIP = Mathf.Clamp(this.MaxPossibleSupplyIP, 0f, this.GetNation().Industry.GetPossibleSupplyIP() * 0.8f);
		this.MaxPossibleOilSupplyIP = Mathf.Clamp(this.MaxPossibleOilSupplyIP, 0f, this.MaxPossibleSupplyIP);
	}

	/// <summary>
	/// Counts down the existing suspension marks, then marks corps until projected supply needs fit
	/// under the caps: general supply first, then oil.
	/// </summary>
	private void MarkCorpsForSuspension()
	{
		// Loops over a copy of the keys so the dictionary can be written during the loop.
		foreach (Corps corps in new List<Corps>(this.CorpsToSuspend.Keys))
		{
			if (this.CorpsToSuspend.ContainsKey(corps))
			{
				this.CorpsToSuspend[corps]--;
			}
		}
		// Taking the max with the cap means the excess below is positive only when real needs
		// exceed the cap.
		float neededIP = Mathf.Max(this.GetNation().Industry.GetNeededSuppliesIP(), this.MaxPossibleSupplyIP);
		float neededOilIP = Mathf.Max(this.GetNation().Industry.GetNeededOilSuppliesIP(), this.MaxPossibleOilSupplyIP);
		List<Division> divisions = null;
		if (neededIP > this.MaxPossibleSupplyIP)
		{
			float excessIP = neededIP - this.MaxPossibleSupplyIP;
			divisions = WorldController.Instance.GetDivisionsOf(this.GetNation());
			// Each pass marks the first eligible division and subtracts its usage. A division is
			// eligible if it uses supply, is not in battle and stands on land this nation owns.
			// Example: an excess of 10 with eligible divisions using 4 each marks three and leaves
			// -2. The loop ends early when no division qualifies.
			while (excessIP > 0f)
			{
				bool marked = false;
				foreach (Division division in divisions)
				{
					if (division != null && division.SupplyUsage > 0f && !division.GetCorps().IsInBattle() && division.GetCorps().GetPlace().OwnedBy == this.GetNation())
					{
						// Removing from the list being enumerated only works because the loop
						// breaks right after it.
						divisions.Remove(division);
						this.MarkDivForSuspension(division);
						excessIP -= division.SupplyUsage;
						neededIP -= division.SupplyUsage;
						if (division.UsesOil)
						{
							// Oil-using divisions marked here also lower the oil need, so the oil
							// pass only covers what is left.
							neededOilIP -= division.SupplyUsage;
						}
						marked = true;
						break;
					}
				}
				if (!marked)
				{
					break;
				}
			}
		}
		if (neededOilIP > this.MaxPossibleOilSupplyIP)
		{
			float excessOilIP = neededOilIP - this.MaxPossibleOilSupplyIP;
			divisions = WorldController.Instance.GetDivisionsOf(this.GetNation());
			while (excessOilIP > 0f)
			{
				bool marked = false;
				foreach (Division division in divisions)
				{
					if (division != null && division.UsesOil && division.SupplyUsage > 0f && !division.GetCorps().IsInBattle() && division.GetCorps().GetPlace().OwnedBy == this.GetNation())
					{
						divisions.Remove(division);
						this.MarkDivForSuspension(division);
						excessOilIP -= division.SupplyUsage;
						marked = true;
						break;
					}
				}
				if (!marked)
				{
					break;
				}
			}
		}
	}

	/// <summary>
	/// Half of all rounds skip this. Otherwise an unlocked, affordable ICBM is queued, unless one
	/// with the same build name is already in production.
	/// </summary>
	private void BuildICBMs()
	{
		if (UnityEngine.Random.Range(0f, 1f) >= 0.5f)
		{
			return;
		}
		Buildable icbm = this.GetNation().Production.PrefabICBM.GetComponent<Buildable>();
		if (icbm.Locked)
		{
			return;
		}
		bool alreadyBuilding = false;
		foreach (GameObject building in this.GetNation().Production.CurrentlyBuilding)
		{
			if (building.GetComponent<Buildable>().BuildName == icbm.BuildName)
			{
				alreadyBuilding = true;
				break;
			}
		}
		if (!alreadyBuilding && this.GetNation().Production.CanAfford(icbm))
		{
			this.GetNation().Production.BuildElse(icbm);
		}
	}

	/// <summary>
	/// Spends a share of free IP on new divisions while current plus pending supply use stays under
	/// the supply cap.
	/// </summary>
	private void BuildDivisions()
	{
		float neededSuppliesIP = this.GetNation().Industry.GetNeededSuppliesIP();
		float neededOilSuppliesIP = this.GetNation().Industry.GetNeededOilSuppliesIP();
		if (neededSuppliesIP >= this.MaxPossibleSupplyIP)
		{
			return;
		}
		float freeIP = this.GetFreeIP();
		float divisionIP = 0f;
		// The budget is half of free IP, 75% with only the military aim, or 25% with only the
		// economy aim.
		divisionIP = freeIP * 0.5f;
		if (this.GetNation().HasGlobalAim<AimMilitaryPower>() && !this.GetNation().HasGlobalAim<AimEconomyPower>())
		{
			divisionIP = freeIP * 0.75f;
		}
		if (this.GetNation().HasGlobalAim<AimEconomyPower>() && !this.GetNation().HasGlobalAim<AimMilitaryPower>())
		{
			divisionIP = freeIP * 0.25f;
		}
		if (this.GetNation().HasGlobalAim<AimEconomyPower>() && this.GetNation().HasGlobalAim<AimMilitaryPower>())
		{
			divisionIP = freeIP * 0.5f;
		}
		List<Division> softTargets = null;
		List<Division> hardTargets = null;
		// Unlocked prefabs are split into soft and hard targets; a list stays null when no prefab
		// of that kind exists.
		foreach (GameObject divisionPrefab in this.GetNation().Production.BuildableDivisions)
		{
			if (!divisionPrefab.GetComponent<Buildable>().Locked)
			{
				if (!divisionPrefab.GetComponent<Division>().HardTarget)
				{
					if (softTargets == null)
					{
						softTargets = new List<Division>();
					}
					softTargets.Add(divisionPrefab.GetComponent<Division>());
				}
				else
				{
					if (hardTargets == null)
					{
						hardTargets = new List<Division>();
					}
					hardTargets.Add(divisionPrefab.GetComponent<Division>());
				}
			}
		}
		// Queued divisions and those waiting to be placed count as pending supply, so units not
		// yet on the map cannot push use past the cap.
		float pendingSupplyIP = 0f;
		float pendingOilSupplyIP = 0f;
		foreach (GameObject building in this.GetNation().Production.CurrentlyBuilding)
		{
			if (building.GetComponent<Division>() != null)
			{
				pendingSupplyIP += building.GetComponent<Division>().SupplyUsage;
				if (building.GetComponent<Division>().UsesOil)
				{
					pendingOilSupplyIP += building.GetComponent<Division>().SupplyUsage;
				}
			}
		}
		foreach (GameObject placable in this.GetNation().Production.PlacableDivisions)
		{
			pendingSupplyIP += placable.GetComponent<Division>().SupplyUsage;
			if (placable.GetComponent<Division>().UsesOil)
			{
				pendingOilSupplyIP += placable.GetComponent<Division>().SupplyUsage;
			}
		}
		List<Division> candidates = null;
		while (divisionIP > 0f && neededSuppliesIP + pendingSupplyIP < this.MaxPossibleSupplyIP)
		{
			// Soft targets are the default pool. When there is oil headroom, a motorized-only
			// character picks hard targets 75% of the time and a character with neither trait
			// picks them 33% of the time.
			candidates = softTargets;
			if (this.GetMainAI().Char_ArmyType_Infanterist && !this.GetMainAI().Char_ArmyType_Motorized)
			{
				candidates = softTargets;
			}
			if (neededOilSuppliesIP + pendingOilSupplyIP < this.MaxPossibleOilSupplyIP)
			{
				if (this.GetMainAI().Char_ArmyType_Motorized && !this.GetMainAI().Char_ArmyType_Infanterist)
				{
					if (UnityEngine.Random.Range(0f, 1f) <= 0.75f)
					{
						candidates = hardTargets;
					}
					else
					{
						candidates = softTargets;
					}
				}
				if (!this.GetMainAI().Char_ArmyType_Motorized && !this.GetMainAI().Char_ArmyType_Infanterist)
				{
					if (UnityEngine.Random.Range(0f, 1f) <= 0.33f)
					{
						candidates = hardTargets;
					}
					else
					{
						candidates = softTargets;
					}
				}
			}
			if (candidates == null || candidates.Count == 0)
			{
				break;
			}
			// Works on a copy so the removals below leave softTargets and hardTargets intact for
			// later passes.
			candidates = new List<Division>(candidates);
			List<Division> standardDivisions = new List<Division>();
			foreach (Division division in new List<Division>(candidates))
			{
				if (division.AI_Standard_Div)
				{
					standardDivisions.Add(division);
					candidates.Remove(division);
				}
				if (division.AI_Never_Build)
				{
					candidates.Remove(division);
				}
			}
			Division chosen = null;
			// A standard division is chosen 75% of the time when one exists; otherwise any
			// remaining candidate is picked, with a standard division as the last fallback.
			if (UnityEngine.Random.Range(0f, 1f) < 0.75f && standardDivisions.Count > 0)
			{
				chosen = standardDivisions[UnityEngine.Random.Range(0, standardDivisions.Count)];
			}
			else if (candidates.Count > 0)
			{
				chosen = candidates[UnityEngine.Random.Range(0, candidates.Count)];
			}
			else if (standardDivisions.Count > 0)
			{
				chosen = standardDivisions[UnityEngine.Random.Range(0, standardDivisions.Count)];
			}
			if (chosen != null)
			{
				// An unaffordable choice ends the whole loop for this round instead of trying
				// another type.
				if (!this.GetNation().Production.CanAfford(chosen.GetComponent<Buildable>()))
				{
					break;
				}
				this.GetNation().Production.BuildDivision(chosen);
				// Adding the new unit to pending supply lets the loop condition see it. Example: a
				// budget of 30 and a division costing 12 IP per round allow three builds (30, 18,
				// 6, then -6).
				pendingSupplyIP += chosen.SupplyUsage;
				if (chosen.UsesOil)
				{
					pendingOilSupplyIP += chosen.SupplyUsage;
				}
				divisionIP -= chosen.GetComponent<Buildable>().CostsIndustryPerRound;
			}
			else
			{
				break;
			}
		}
	}

	/// <summary>
	/// Free IP is the industry amount minus the supplies IP that AIIndustry plans for next round
	/// and the IP already bound in production; the result can be negative.
	/// </summary>
	private float GetFreeIP()
	{
		Resource industry = this.GetNation().ResourceIndustry.GetComponent<Resource>();
		AIIndustry aiIndustry = base.GetComponent<AIIndustry>();
		float freeIP = industry.Amount - aiIndustry.GetNextSuppliesIP();
		freeIP -= this.GetNation().Industry.GetNeededProductionIP();
		return freeIP;
	}

	/// <summary>
	/// Queues enhancements in random owned and controlled provinces until free IP is spent or a
	/// roll fails.
	/// </summary>
	private void BuildEnhancements()
	{
		List<Province> provinces = null;
		float freeIP = this.GetFreeIP();
		if (freeIP > 0f)
		{
			provinces = WorldController.Instance.GetOwnedAndControlledProvinces(this.GetNation());
		}
		// provinces is only fetched when free IP is positive, and the short-circuit keeps Count
		// from being read while it is null.
		if (freeIP > 0f && provinces.Count > 0)
		{
			List<Province> borderProvinces = this.GetMainAI().GetControlledBorderProvinces_Internal(false);
			while (freeIP > 0f)
			{
				// Rolls among CS, industry and material; border provinces also allow a fortress.
				int kinds = 3;
				Province province = provinces[UnityEngine.Random.Range(0, provinces.Count)];
				if (borderProvinces.Contains(province))
				{
					kinds = 4;
				}
				int queuedCS = 0;
				int queuedIndustry = 0;
				int queuedMaterial = 0;
				int queuedFortress = 0;
				// Counts queued builds linked to this province's enhancements so that level plus
				// queued builds never passes MaxLevel.
				foreach (GameObject building in this.GetNation().Production.CurrentlyBuilding)
				{
					ProvinceEnhancement enhancement = building.GetComponent<ProvinceEnhancement>();
					if (enhancement != null)
					{
						Buildable buildable = enhancement.GetComponent<Buildable>();
						if (buildable.LinkedEnhancement == province.EnhancementCS)
						{
							queuedCS++;
						}
						if (buildable.LinkedEnhancement == province.EnhancementIndustry)
						{
							queuedIndustry++;
						}
						if (buildable.LinkedEnhancement == province.EnhancementMaterial)
						{
							queuedMaterial++;
						}
						if (buildable.LinkedEnhancement == province.EnhancementFortress)
						{
							queuedFortress++;
						}
					}
				}
				int kind = UnityEngine.Random.Range(0, kinds);
				if (province.EnhancementCS.Level + queuedCS < province.EnhancementCS.MaxLevel && kind == 0 && this.GetNation().Production.CanAfford(province.EnhancementCS.GetComponent<Buildable>()))
				{
					this.GetNation().Production.BuildEnhancement(province.EnhancementCS);
					freeIP -= province.EnhancementCS.GetComponent<Buildable>().CostsIndustryPerRound;
				}
				else if (province.EnhancementIndustry.Level + queuedIndustry < province.EnhancementIndustry.MaxLevel && kind == 1 && this.GetNation().Production.CanAfford(province.EnhancementIndustry.GetComponent<Buildable>()))
				{
					this.GetNation().Production.BuildEnhancement(province.EnhancementIndustry);
					freeIP -= province.EnhancementIndustry.GetComponent<Buildable>().CostsIndustryPerRound;
				}
				else if (province.EnhancementMaterial.Level + queuedMaterial < province.EnhancementMaterial.MaxLevel && kind == 2 && this.GetNation().Production.CanAfford(province.EnhancementMaterial.GetComponent<Buildable>()))
				{
					this.GetNation().Production.BuildEnhancement(province.EnhancementMaterial);
					freeIP -= province.EnhancementMaterial.GetComponent<Buildable>().CostsIndustryPerRound;
				}
				else if (province.EnhancementFortress.Level + queuedFortress < province.EnhancementFortress.MaxLevel && kind == 3 && this.GetNation().Production.CanAfford(province.EnhancementFortress.GetComponent<Buildable>()))
				{
					this.GetNation().Production.BuildEnhancement(province.EnhancementFortress);
					freeIP -= province.EnhancementFortress.GetComponent<Buildable>().CostsIndustryPerRound;
				}
				else
				{
					// A maxed or unaffordable roll ends all enhancement building this round.
					// Example: a fortress at level 2 with one build queued and MaxLevel 3 fails
					// the check and stops here.
					break;
				}
			}
		}
	}

	/// <summary>
	/// Sets or resets the corps' countdown to 2. MarkCorpsForSuspension decrements at the start of
	/// each round, so a corps marked once is suspended two rounds later, unless it is marked again
	/// by then.
	/// </summary>
	private void MarkDivForSuspension(Division div)
	{
		if (!this.CorpsToSuspend.ContainsKey(div.GetCorps()))
		{
			this.CorpsToSuspend.Add(div.GetCorps(), 2);
			return;
		}
		this.CorpsToSuspend[div.GetCorps()] = 2;
	}

	/// <summary>
	/// Removes every entry whose countdown reached zero. Only corps that are non-null and not in
	/// battle are actually suspended.
	/// </summary>
	private void SuspendCorps()
	{
		foreach (Corps corps in new List<Corps>(this.CorpsToSuspend.Keys))
		{
			if (this.CorpsToSuspend.ContainsKey(corps) && this.CorpsToSuspend[corps] <= 0)
			{
				if (corps != null && !corps.IsInBattle())
				{
					MilitaryController.Instance.SuspendCorps(corps);
				}
				this.CorpsToSuspend.Remove(corps);
			}
		}
	}

	public AIProduction()
	{
	}

	public override void Init()
	{
		this.CorpsToSuspend = new Dictionary<Corps, int>();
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

	/// <summary>
	/// Maps each marked corps to the rounds left before its suspension.
	/// </summary>
	private Dictionary<Corps, int> CorpsToSuspend;

	private float MaxPossibleSupplyIP;

	private float MaxPossibleOilSupplyIP;
}
