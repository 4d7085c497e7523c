using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Per-nation planner. Each round it splits the nation's corps among the active strategic orders on
/// the same GameObject, then lets those orders place them.
/// </summary>
public class StrategicManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so with several managers this points to the last one awakened.
	/// </summary>
	public static StrategicManager Instance;
	public Nation ParentNation;
	public GameObject DivBorderGuard;
	private StrategicOrder[] CurrentOrders;
	private List<StrategicOrder> ValidOrders;
	private List<Corps> AllCorps;
	private HashSet<Corps> BorderGuards;
	private List<Corps> AllExceptGuards;

	void Awake ()
	{
		Instance = this;
	}

	/// <summary>
	/// Order matters: corps lists are rebuilt before distribution, and distribution runs before
	/// each order's DoNextRound so orders spread the sets assigned this round.
	/// </summary>
	public void DoNextRound ()
	{
		// Clear all Null-CorpsSets and destroy obsolete orders
		foreach (StrategicOrder order in GetComponents<StrategicOrder>())
		{
			order.ClearFromNulledCorps();
			order.DestroyIfNeeded();
		}
		CurrentOrders = GetComponents<StrategicOrder>();

		// Fill list with all orders of highest priority
			// Get maximum priority
		ValidOrders = new List<StrategicOrder>();
		// Starts at 0, so if every active order reports a negative priority none matches and
		// ValidOrders stays empty.
		int maxPriority = 0;
		foreach (StrategicOrder order in CurrentOrders)
			if (order.GetPriority() > maxPriority && order.Active)
				maxPriority = order.GetPriority();
			// Add orders to list that have that priority
		foreach (StrategicOrder order in CurrentOrders)
			if (order.GetPriority() == maxPriority && order.Active)
				ValidOrders.Add(order);

		// Update corps containers
		UpdateCorpsLists();

		// Distribute all corps to orders in should and spread orders
		DistributeCorps();
        // Inactive orders are skipped; their CorpsSet was already emptied when they were
        // deactivated.
        foreach (StrategicOrder order in CurrentOrders)
            if (order.Active)
                order.DoNextRound();
    }

	/// <summary>
	/// A corps counts as a border guard only when every division has the same DivisionName as the
	/// DivBorderGuard prefab.
	/// </summary>
	void UpdateCorpsLists ()
	{
		// Update AllCorps
		AllCorps = WorldController.Instance.GetCorpsOf(ParentNation);

		// Update AllExceptGuards
		AllExceptGuards = new List<Corps>(AllCorps);

		// Update BorderGuards
		BorderGuards = new HashSet<Corps>();
		foreach(Corps corps in AllCorps)
		{
			// Check if all divisions are DivisionBorderGuards
			bool IsOnlyBorderGuards = true;
			// A corps with no divisions keeps IsOnlyBorderGuards true and is classed as a border
			// guard.
			foreach(Division division in corps.Divisions)
				if (division.DivisionName != DivBorderGuard.GetComponent<Division>().DivisionName)
				{
					IsOnlyBorderGuards = false;
					break;
				}
			// Corps with only border guards is in BorderGuards
			if (IsOnlyBorderGuards)
				BorderGuards.Add(corps);
				
 		}
		// Remove all border guards from AllExceptGuards
		foreach(Corps c in BorderGuards)
			AllExceptGuards.Remove(c);
	}

	/// <summary>
	/// Balances corpsContainer over targetProvinces by max land org, first filling the weakest
	/// provinces and then moving or swapping corps from strong to weak ones.
	/// </summary>
	public void SpreadCorps (IEnumerable<Corps> corpsContainer, HashSet<Province> targetProvinces)
	{
		float totalOrgs = 0f;
		foreach (Corps c in corpsContainer)
			totalOrgs += c.GetMaxOrgLand();

		// Example: corps with 10, 10 and 40 over two provinces give 30 each. An empty
		// targetProvinces gives a float Infinity or NaN here, not an exception.
		float orgsOnEachProvince = totalOrgs / targetProvinces.Count;
        
		// Get all corpses for each province
		Dictionary<Province, HashSet<Corps>> ProvinceCorps = new Dictionary<Province, HashSet<Corps>>();
		foreach (Province p in targetProvinces)
			ProvinceCorps.Add(p, new HashSet<Corps>());

		// Calculate org levels of all provinces
		Dictionary<Province, float> ProvinceOrgs = new Dictionary<Province, float>();
		foreach (Province p in targetProvinces)
		{
			// Calculate current org level and add corps
			float totalOrg = 0;
			foreach (Corps c in corpsContainer)
			{
				// A corps counts toward a province if it stands there idle or is already moving
				// there; corps moving elsewhere count nowhere.
				if (c.GetPlace() == p && !c.HasMoveOrder())
				{
					totalOrg += c.GetMaxOrgLand();
					ProvinceCorps[p].Add(c);
				}
				if (c.GetPlace() != p && c.HasMoveOrder() && c.GetMoveTarget() == p)
				{
					totalOrg += c.GetMaxOrgLand();
					ProvinceCorps[p].Add(c);
				}
			}
			ProvinceOrgs.Add(p,totalOrg);
		}

		// Remove corps that can not be used this round from container
		List<Corps> AvailableCorpses = new List<Corps>(corpsContainer);
		foreach (Corps c in corpsContainer)
		{
			// Busy, surrendered or zero-org corps are never reassigned this round. An idle corps
			// in a target province stays if pulling it would drop that province below the share.
			if (c.HasMoveOrder() || c.IsInBattle() || c.Surrendered || c.GetOrg() <= 0f)
				AvailableCorpses.Remove(c);
			else if (ProvinceOrgs.ContainsKey(c.GetPlace()) && targetProvinces.Contains(c.GetPlace()) && !c.HasMoveOrder())
			{
				float orgOfC = c.GetMaxOrgLand();
				// Example with share 30: a province at 35 keeps a corps of 10 (35 - 10 < 30) but
				// frees a corps of 5, lowering its tally to 30.
				if (ProvinceOrgs[c.GetPlace()] - orgOfC < orgsOnEachProvince)
					AvailableCorpses.Remove(c);
				else
					ProvinceOrgs[c.GetPlace()] -= orgOfC;
			}
		}

		// Fill all provinces with corps
		while (AvailableCorpses.Count > 0)
		{
			// Get weakest province
			Province WeakestProvince = null;
			// Each free corps goes to the province with the lowest tally, so every placement
			// raises the current minimum.
			foreach (Province p in ProvinceOrgs.Keys)
				if (WeakestProvince == null || ProvinceOrgs[p] < ProvinceOrgs[WeakestProvince])
					WeakestProvince = p;
			// Only reached when ProvinceOrgs is empty, i.e. there are no target provinces.
			if (WeakestProvince == null)
				break;

			// Give the move order
			ProvinceCorps[WeakestProvince].Add(AvailableCorpses[0]);
			MilitaryController.Instance.GiveOrderMove(AvailableCorpses[0], WeakestProvince);
			ProvinceOrgs[WeakestProvince] += AvailableCorpses[0].GetMaxOrgLand();

			// Remove from container
			AvailableCorpses.RemoveAt(0);
		}

		// Spread corps around
		foreach (Province pWeak in targetProvinces)
			if (ProvinceOrgs[pWeak] < orgsOnEachProvince)
				foreach (Province pStrong in targetProvinces)
					if (pStrong != pWeak && ProvinceOrgs[pStrong] > orgsOnEachProvince)
					{
						// Second pass: moves corps from provinces above the share into provinces
						// below it, one weak province at a time.
						if (ProvinceCorps[pStrong].Count > 0)
						{
							// Get weakest corps in weak province
							Corps weakestCorpsInWeak = null;
							// Swap candidate; it stays null when the weak province holds no corps,
							// which rules out swapping.
							foreach (Corps cW in ProvinceCorps[pWeak])
								if (weakestCorpsInWeak == null || cW.GetMaxOrgLand() < weakestCorpsInWeak.GetMaxOrgLand())
									weakestCorpsInWeak = cW;

							// Spread corps around
							foreach (Corps cStrong in new HashSet<Corps>(ProvinceCorps[pStrong]))
							{
								// Get needed values
								float orgCStrong = cStrong.GetMaxOrgLand();
								float difference = ProvinceOrgs[pStrong] - ProvinceOrgs[pWeak];
								float newDifference = ProvinceOrgs[pStrong] - orgCStrong - (ProvinceOrgs[pWeak] + orgCStrong);
								// Example with share 30: strong 50, weak 10, cStrong 40, weakest
								// in weak 5. Moving alone leaves 10 and a gap of -40, no better
								// than 40. The swap gives 15 vs 45, a gap of 30, so it is taken.
								bool AfterMoveStrongIsStillAboveMinimal = ProvinceOrgs[pStrong] - orgCStrong >= orgsOnEachProvince;

								// Decide whether to move strong or to swap strong and weak unit
								if (AfterMoveStrongIsStillAboveMinimal || Mathf.Abs(newDifference) < Mathf.Abs(difference))
								{
									// ... Simply move stronger corps
									ProvinceOrgs[pStrong] -= orgCStrong;
									ProvinceOrgs[pWeak] += orgCStrong;
									MilitaryController.Instance.GiveOrderMove(cStrong, pWeak);
									// Tallies and sets change at once so later comparisons in this
									// loop see the move.
									ProvinceCorps[pStrong].Remove(cStrong);
									ProvinceCorps[pWeak].Add(cStrong);
								}
								else if (weakestCorpsInWeak != null)
								{
									// ... swap corpses because that would be the most efficient way

									// Save values off weakest corps in weak province
									float orgWeakestInWeak = weakestCorpsInWeak.GetMaxOrgLand();

									// Calculate new potential difference
									float SwapNewDifference = (ProvinceOrgs[pStrong] - orgCStrong + orgWeakestInWeak) - (( ProvinceOrgs[pWeak] + orgCStrong) - orgWeakestInWeak);

									// Decide if that's worth the switch
									if (Mathf.Abs(SwapNewDifference) < Mathf.Abs(difference))
									{
										// ... Do the switch
										ProvinceOrgs[pStrong] -= orgCStrong;
										ProvinceOrgs[pStrong] += orgWeakestInWeak;
										ProvinceOrgs[pWeak] += orgCStrong;
										ProvinceOrgs[pWeak] -= orgWeakestInWeak;
										MilitaryController.Instance.GiveOrderMove(cStrong, pWeak);
										MilitaryController.Instance.GiveOrderMove(weakestCorpsInWeak, pStrong);
										ProvinceCorps[pStrong].Remove(cStrong);
										ProvinceCorps[pStrong].Add(weakestCorpsInWeak); 
										ProvinceCorps[pWeak].Add(cStrong);
										ProvinceCorps[pWeak].Remove(weakestCorpsInWeak);
										// Cleared so the same corps is not swapped out again in
										// this pass.
										weakestCorpsInWeak = null;
									}
								}
								
								// Escape if the times have changed!
								if (ProvinceOrgs[pWeak] >= orgsOnEachProvince)
									break;
							}
						}

						// Escape if the times have changed!
						if (ProvinceOrgs[pWeak] >= orgsOnEachProvince)
							break;
					}
	}

	/// <summary>
	/// Gives each valid order a target org share proportional to its number of target provinces,
	/// drawn from the pool its army type allows.
	/// </summary>
	void DistributeCorps ()
	{
		// Clear all orders that are not valid
		foreach (StrategicOrder a in CurrentOrders)
			if (!ValidOrders.Contains(a))
    			a.CorpsSet.Clear();

		// Get all corps orgs
		float totalOrgsUnfiltered = 0f;
		float orgsOfBorderGuards = 0f;
		float orgsExceptBorderGuards = 0f;
		// Corps not owned by ParentNation are left out of every total.
		foreach (Corps c in AllCorps)
		{
			if (c.OwnedBy == ParentNation)
			{
				float org = c.GetMaxOrgLand();
				totalOrgsUnfiltered += org;
				if (BorderGuards.Contains(c))
					orgsOfBorderGuards += org;
				else
					orgsExceptBorderGuards += org;
			}
		}

		// Calculate how many provinces are allocated to the valid orders
		int ProvincesSum = 0;
		// If no valid order has target provinces, ProvincesSum is 0 and each percentage is NaN.
		foreach(StrategicOrder cO in ValidOrders)
			ProvincesSum += cO.GetTargetProvinces().Count;

		// Create dictionary in which the orgs every StrategicOrder gets is saved
		Dictionary<StrategicOrder, float> OrgDictionary = new Dictionary<StrategicOrder, float>();
		// Example: orders with 3 and 1 provinces and 100 total org get 75 and 25. Each valid order
		// needs exactly one Armytype flag: two make the second Add throw, none leaves it out of
		// OrgDictionary.
		foreach (StrategicOrder order in ValidOrders)
		{
			// Get percentage
			float percentage = (float)order.GetTargetProvinces().Count / ProvincesSum;

			// Add to dictionary
			if (order.Armytype_UseAll)
				OrgDictionary.Add(order, percentage * totalOrgsUnfiltered);
			if (order.Armytype_GuardsOnly)
				OrgDictionary.Add(order, percentage * orgsOfBorderGuards);
			if (order.Armytype_NoGuards)
				OrgDictionary.Add(order, percentage * orgsExceptBorderGuards);
		}

		// Copy all corps
		List<Corps> AvailableCorps = new List<Corps>(AllCorps);
		// Corps held by a valid order keep it; sets of the other orders were cleared above, so
		// their corps return to the pool.
		foreach (Corps c in new List<Corps>(AvailableCorps))
			if (IsInOrder(c))
				AvailableCorps.Remove(c);

		// Cycle through all orders and give them one corps as long as they don't have enough orgs, repeat cycle until all corps are distributed or all orders have enough corps
		bool GaveCorps = true;
		// Each pass gives every order still below its share at most one matching corps; the loop
		// stops once a full pass assigns nothing.
		while (AvailableCorps.Count > 0 && GaveCorps)
		{
			GaveCorps = false;
			foreach (StrategicOrder order in ValidOrders)
			{
				if (order.GetMaxOrg() < OrgDictionary[order])
				{
					// Get next corps
					Corps corpsForOrder = null;
					foreach (Corps c in AvailableCorps)
						if ((order.Armytype_UseAll) || (order.Armytype_GuardsOnly && BorderGuards.Contains(c)) || (order.Armytype_NoGuards && !BorderGuards.Contains(c)))
						{
							corpsForOrder = c;
							break;
						}
					if (corpsForOrder != null)
					{
						order.CorpsSet.Add(corpsForOrder);
						AvailableCorps.Remove(corpsForOrder);
						GaveCorps = true;
					}

					// Escape if you're out of corps
					if (AvailableCorps.Count == 0)
						break;
				}
			}
		}

		// Spread remaining corps
		if (AvailableCorps.Count > 0 && ValidOrders.Count > 0)
		{
			// Create new orders out of ValidOrders for each type
			List<StrategicOrder> OrdersUseAll = new List<StrategicOrder>();
			List<StrategicOrder> OrdersGuards = new List<StrategicOrder>();
			List<StrategicOrder> OrdersExceptGuards = new List<StrategicOrder>();
			foreach (StrategicOrder order in ValidOrders)
			{
				if ((order.Armytype_UseAll)) 
					OrdersUseAll.Add(order);
				if ((order.Armytype_GuardsOnly))
					OrdersGuards.Add(order);
				if (order.Armytype_NoGuards)
					OrdersExceptGuards.Add(order);
			}

			// Cycle through all orders and give them one corps as long as corps are available, repeat cycle until all corps are distributed
			GaveCorps = true;
			// Leftover corps are dealt out with no share limit, visiting the valid orders in
			// random order and each at most once per pass.
			while (AvailableCorps.Count > 0 && GaveCorps)
			{
				GaveCorps = false;

				List<StrategicOrder> tmpOrders = new List<StrategicOrder>(ValidOrders);
				while (tmpOrders.Count > 0 && AvailableCorps.Count > 0)
				{
					// Get random order
					StrategicOrder order = tmpOrders[Random.Range(0, tmpOrders.Count)];

					// Simply add to set if the order is for every army
					if (order.Armytype_UseAll)
					{
						order.CorpsSet.Add(AvailableCorps[0]);
						AvailableCorps.RemoveAt(0);
						tmpOrders.Remove(order);
						GaveCorps = true;
					}
					
					// Check if the corp is a border guard. If so, check if the order accepts border guards and add to corps
					Corps guard = AvailableCorps.Find(c => BorderGuards.Contains(c));
					if (order.Armytype_GuardsOnly)
						if (guard != null)
						{
							order.CorpsSet.Add(guard);
							AvailableCorps.Remove(guard);
							tmpOrders.Remove(order);
							GaveCorps = true;
						}

					// Check if the corp is no border guard. If so, check if the order accepts border guards and add to corps
					Corps noGuard = AvailableCorps.Find(c => !BorderGuards.Contains(c));
					if (order.Armytype_NoGuards)
						if (noGuard != null)
						{
							order.CorpsSet.Add(noGuard);
							AvailableCorps.Remove(noGuard);
							tmpOrders.Remove(order);
							GaveCorps = true;
						}

					// Dropped even when nothing matched, so the inner loop always ends.
					tmpOrders.Remove(order);
				}
			}
		}

		// Remove any corps that are too much
		foreach (StrategicOrder order in ValidOrders)
			if (order.GetMaxOrg() < OrgDictionary[order])
				foreach (StrategicOrder order2 in ValidOrders)
					if (order2 != order)
					{
						// Moves corps from orders above their share to orders below it, but only
						// while the donor still meets its own share.
						float org2 = order2.GetMaxOrg();
						if (org2 > OrgDictionary[order2])
						{
							// Iterates a copy because CorpsSet changes inside the loop.
							foreach (Corps c in new HashSet<Corps>(order2.CorpsSet))
								if (order.Armytype_UseAll || (order.Armytype_GuardsOnly && BorderGuards.Contains(c)) || (order.Armytype_NoGuards && !BorderGuards.Contains(c)))
									if (org2 - c.GetMaxOrg() >= OrgDictionary[order2])
									{
										order2.CorpsSet.Remove(c);
										order.CorpsSet.Add(c);
										org2 = order2.GetMaxOrg();
										if (order.GetMaxOrg() >= OrgDictionary[order])
											break;
									}
							if (order.GetMaxOrg() >= OrgDictionary[order])
								break;
						}
					}
	}

	/// <summary>
	/// Checks every StrategicOrder component, not only the valid ones.
	/// </summary>
	bool IsInOrder (Corps c)
	{
		foreach (StrategicOrder order in GetComponents<StrategicOrder>())
			if (order.CorpsSet.Contains(c))
				return true;
		return false;
	}
}
