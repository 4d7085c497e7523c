/*
 * Runs an AI nation once a round: it updates its local aims toward other nations, places finished
 * divisions, lets each AIAbstract part act, and then moves its corps. The aims decide the front,
 * meaning the own border provinces next to nations the AI wants to conquer or defend against. That
 * front steers both where divisions are placed and where idle corps march. Neighbours and border
 * provinces are cached until WorldIsDirty is set, and the reserve carries divisions from one round
 * into the next.
 */
using System.Collections.Generic;
using UnityEngine;

public class AIMain : MonoBehaviour
{
	/// <summary>
	/// Public so that other code can set it; the next cache query then drops the neighbour and
	/// border caches before computing fresh ones.
	/// </summary>
	public bool WorldIsDirty;
	public bool Char_ArmyType_Infanterist;
	public bool Char_ArmyType_Motorized;

	/// <summary>
	/// Makes sure each part's Init runs once, on the first DoNextRound, before that part's first
	/// DoNextRound.
	/// </summary>
	private bool initialized;

	/// <summary>
	/// Null means not yet computed or invalidated; GetNeighbours_Internal fills it on demand.
	/// </summary>
	private HashSet<Nation> neighbours;

	/// <summary>
	/// Divisions that became placable while the parts ran; PlaceDivisions holds them back until the
	/// nation is at war.
	/// </summary>
	private HashSet<GameObject> reserve = new HashSet<GameObject>();

	/// <summary>
	/// Cache keyed by the overWater flag, so the list with and the list without water crossings are
	/// each computed once.
	/// </summary>
	private Dictionary<bool, List<Province>> borderProvinces = new Dictionary<bool, List<Province>>();

	private void Awake()
	{
		// Range with int bounds excludes the maximum, so this yields 0, 1 or 2; a 2 leaves both
		// army-type flags false.
		int armyType = UnityEngine.Random.Range(0, 3);
		this.Char_ArmyType_Infanterist = armyType == 0;
		this.Char_ArmyType_Motorized = armyType == 1;
	}

	public void DoNextRound()
	{
		AIAbstract[] parts = base.GetComponents<AIAbstract>();
		if (!this.initialized)
		{
			foreach (AIAbstract part in parts)
			{
				part.Init();
			}
			this.initialized = true;
		}
		this.UpdateLocalAims();
		this.PlaceDivisions();
		// Snapshot taken before the parts run, so that any division becoming placable during their
		// turn can be told apart below.
		List<GameObject> placable = new List<GameObject>(base.GetComponent<Nation>().Production.PlacableDivisions);
		foreach (AIAbstract part in parts)
		{
			part.DoNextRound();
		}
		foreach (GameObject division in base.GetComponent<Nation>().Production.PlacableDivisions)
		{
			if (!placable.Contains(division))
			{
				// A division not in the snapshot appeared this round, for instance from
				// production, and waits in the reserve.
				this.reserve.Add(division);
			}
		}
		// Runs last, so that the front reflects the aims made at the start of this round.
		this.CommandCorps();
	}

	/// <summary>
	/// Counts the local aims down, drops the obsolete ones and makes new ones from the global aims, the neighbours and the relations.
	/// </summary>
	private void UpdateLocalAims()
	{
		Nation nation = base.GetComponent<Nation>();
		foreach (LocalAim aim in base.GetComponents<LocalAim>())
		{
			// Each round shortens every aim by one; IsObsolete decides when an aim is finished.
			aim.Duration--;
			if (aim.IsObsolete())
			{
				// Unity's Destroy takes effect only at the end of the frame, so later
				// GetComponents calls this round still return the aim; the IsObsolete checks
				// elsewhere skip it.
				UnityEngine.Object.Destroy(aim);
			}
		}
		// The candidates are copied into a new set, because the cached neighbour set is shared and
		// must not be changed here.
		HashSet<Nation> others = new HashSet<Nation>(this.GetNeighbours_Internal());
		foreach (ContractWar war in nation.Diplomacy.GetActiveContracts<ContractWar>())
		{
			others.UnionWith(war.Members);
		}
		others.Remove(nation);
		float strength = this.GuessArmyOrgAlliance(nation);
		foreach (Nation other in others)
		{
			bool war = nation.Diplomacy.HasActive<ContractWar>(nation, other);
			bool allied = nation.Diplomacy.HasActive<ContractAlliance>(nation, other);
			float otherStrength = this.GuessArmyOrgAlliance(other);
			// Conquer any nation at war with us, or a non-ally when aiming at world domination and
			// stronger, or at military power and more than twice as strong; for example, strengths
			// 300 against 140 qualify under military power because 300 > 280.
			if (war || !allied && (nation.HasGlobalAim<AimWorldDomination>() && strength > otherStrength || nation.HasGlobalAim<AimMilitaryPower>() && strength > otherStrength * 2f))
			{
				this.AddLocalAim<LocalAimConquer>(other);
			}
			// Defend only against an aggressive non-ally without a non-aggression pact, and only
			// if at war, outmatched, or aiming to police the world.
			if (other.Diplomacy.Aggressiveness > 0f && !allied && !nation.Diplomacy.HasActive<ContractNonAggression>(nation, other) && (war || otherStrength > strength || nation.HasGlobalAim<AimWorldPolice>()))
			{
				this.AddLocalAim<LocalAimDefendAgainst>(other);
			}
			// Relations are improved only while they stay below 100 and the two nations are
			// neither at war nor allied.
			if (!war && !allied && RelationController.Instance.GetRelation(nation, other) < 100f && (nation.HasGlobalAim<AimAlliedState>() || nation.HasGlobalAim<AimNeutralState>() && otherStrength > strength))
			{
				this.AddLocalAim<LocalAimImproveRelation>(other);
			}
		}
	}

	private void AddLocalAim<T>(Nation target) where T : LocalAim
	{
		// Obsolete aims still awaiting destruction are ignored, so a fresh aim can replace one
		// that has run out this round.
		foreach (T aim in base.GetComponents<T>())
		{
			if (aim.TargetNation == target && !aim.IsObsolete())
			{
				return;
			}
		}
		base.gameObject.AddComponent<T>().TargetNation = target;
	}

	/// <summary>
	/// The own border provinces next to the nations of the conquer and defence aims, else all own border provinces.
	/// </summary>
	private List<Province> GetFront()
	{
		Nation nation = base.GetComponent<Nation>();
		List<Province> front = new List<Province>();
		List<Province> border = new List<Province>();
		foreach (Province province in this.GetControlledBorderProvinces_Internal(false))
		{
			if (province.OwnedBy == nation)
			{
				border.Add(province);
				foreach (LocalAim aim in base.GetComponents<LocalAim>())
				{
					// A province can be added once for each matching aim, which gives it more
					// weight in the random picks that use this list.
					if (!(aim is LocalAimImproveRelation) && !aim.IsObsolete() && this.Borders(province, aim.TargetNation, false, false))
					{
						front.Add(province);
					}
				}
			}
		}
		// Without conquer or defence aims the whole owned border serves as the front.
		return front.Count > 0 ? front : border;
	}

	/// <summary>
	/// Puts the finished divisions as a corps on a province of the front; the ones AIProduction suspended wait for a war.
	/// </summary>
	private void PlaceDivisions()
	{
		Nation nation = base.GetComponent<Nation>();
		bool war = nation.Diplomacy.CountActiveContracts<ContractWar>() > 0;
		List<Division> divisions = new List<Division>();
		foreach (GameObject placable in nation.Production.PlacableDivisions)
		{
			// In peace only divisions outside the reserve are placed; in war every placable
			// division is placed.
			if (war || !this.reserve.Contains(placable))
			{
				divisions.Add(placable.GetComponent<Division>());
			}
		}
		List<Province> places = this.GetFront();
		// A nation with no border at all falls back to any province it both owns and controls.
		if (places.Count == 0)
		{
			places = WorldController.Instance.GetOwnedAndControlledProvinces(nation);
		}
		if (divisions.Count > 0 && places.Count > 0)
		{
			// All chosen divisions form a single corps on one random front province.
			MilitaryController.Instance.CreateCorps(places[UnityEngine.Random.Range(0, places.Count)], nation, divisions);
		}
		if (war)
		{
			// Clearing only in war means reserved divisions keep waiting across peaceful rounds.
			this.reserve.Clear();
		}
	}

	/// <summary>
	/// Attacks weaker neighbouring provinces of enemies at war and sends the other idle corps in its own land to the front.
	/// </summary>
	private void CommandCorps()
	{
		Nation nation = base.GetComponent<Nation>();
		List<Province> front = this.GetFront();
		foreach (Corps corps in WorldController.Instance.GetCorpsOf(nation))
		{
			Province place = corps.GetPlace();
			// Corps that are fighting, already moving, surrendered or at sea keep their current
			// orders.
			if (corps.IsInBattle() || corps.HasMoveOrder() || corps.Surrendered || place.Terrain.Water)
			{
				continue;
			}
			Province target = null;
			foreach (Province neighbour in place.Neighbours)
			{
				if (neighbour.ControlledBy != null && !neighbour.Terrain.Water && MilitaryController.Instance.AtWar(nation, neighbour.ControlledBy) && this.GetForeignOrg(neighbour, nation) < corps.GetOrg())
				{
					target = neighbour;
				}
			}
			// Only corps standing in own land behind the front are sent forward, to a random front
			// province.
			if (target == null && front.Count > 0 && !front.Contains(place) && place.OwnedBy == nation)
			{
				target = front[UnityEngine.Random.Range(0, front.Count)];
			}
			if (target != null)
			{
				MilitaryController.Instance.GiveOrderMove(corps, target);
			}
		}
	}

	private float GetForeignOrg(Province province, Nation nation)
	{
		float org = 0f;
		foreach (Corps corps in province.GetCorpsArray())
		{
			// Every corps of another nation counts here, not only the enemy's, so allied troops
			// also make a province look stronger.
			if (corps.OwnedBy != nation && !corps.Surrendered)
			{
				org += corps.GetOrg();
			}
		}
		return org;
	}

	/// <summary>
	/// Returns the percentage of the enemy's owned provinces that this nation controls; for
	/// example, 5 of 20 gives 25. It returns -100 when the nation controls nothing and 100 when the
	/// enemy owns nothing, and the second check also keeps the division below from dividing by
	/// zero.
	/// </summary>
	public int GetWarpoints(Nation enemy)
	{
		Nation nation = base.GetComponent<Nation>();
		if (WorldController.Instance.GetControlledProvinces_Internal(nation).Count == 0)
		{
			return -100;
		}
		if (WorldController.Instance.CountOwnedProvinces(enemy) == 0)
		{
			return 100;
		}
		int held = 0;
		foreach (Province province in WorldController.Instance.GetOwnedProvinces_Internal(enemy))
		{
			if (province.ControlledBy == nation)
			{
				held++;
			}
		}
		return held * 100 / WorldController.Instance.CountOwnedProvinces(enemy);
	}

	/// <summary>
	/// Forgets the cached neighbours and border provinces after provinces changed hands.
	/// </summary>
	private void CleanIfDirty()
	{
		if (this.WorldIsDirty)
		{
			this.neighbours = null;
			this.borderProvinces.Clear();
			this.WorldIsDirty = false;
		}
	}

	public HashSet<Nation> GetNeighbours_Internal()
	{
		// Must run before the null check so that a dirty world forces a recompute.
		this.CleanIfDirty();
		if (this.neighbours == null)
		{
			Nation nation = base.GetComponent<Nation>();
			// Owned and controlled provinces are combined, so occupied land and own land held by
			// others both count toward neighbours.
			HashSet<Province> provinces = new HashSet<Province>(WorldController.Instance.GetControlledProvinces_Internal(nation));
			provinces.UnionWith(WorldController.Instance.GetOwnedProvinces_Internal(nation));
			this.neighbours = new HashSet<Nation>();
			foreach (Province province in provinces)
			{
				foreach (Province neighbour in province.Neighbours)
				{
					this.neighbours.Add(neighbour.OwnedBy);
					this.neighbours.Add(neighbour.ControlledBy);
				}
			}
			// Provinces without an owner or controller add null, and the nation's own provinces
			// add itself; both are removed.
			this.neighbours.Remove(null);
			this.neighbours.Remove(nation);
		}
		return this.neighbours;
	}

	/// <summary>
	/// The controlled provinces next to a province controlled by another nation; overWater also counts the nations across one water province.
	/// </summary>
	public List<Province> GetControlledBorderProvinces_Internal(bool overWater)
	{
		this.CleanIfDirty();
		if (!this.borderProvinces.ContainsKey(overWater))
		{
			// The cached list is returned directly, so callers share it and must not change it.
			this.borderProvinces[overWater] = this.GetBorderProvinces(WorldController.Instance.GetControlledProvinces_Internal(base.GetComponent<Nation>()), null, false, overWater);
		}
		return this.borderProvinces[overWater];
	}

	public List<Province> GetControlledBorderProvincesTo(Nation nation, bool overWater)
	{
		// Filters the cached border list again for the one given nation.
		return this.GetBorderProvinces(this.GetControlledBorderProvinces_Internal(overWater), nation, false, overWater);
	}

	public List<Province> GetOwnedBorderProvincesTo(Nation nation, bool overWater)
	{
		return this.GetBorderProvinces(WorldController.Instance.GetOwnedProvinces_Internal(base.GetComponent<Nation>()), nation, true, overWater);
	}

	private List<Province> GetBorderProvinces(IEnumerable<Province> provinces, Nation other, bool owned, bool overWater)
	{
		List<Province> result = new List<Province>();
		foreach (Province province in provinces)
		{
			if (this.Borders(province, other, owned, overWater))
			{
				result.Add(province);
			}
		}
		return result;
	}

	/// <summary>
	/// Whether a neighbour of the province is owned (or controlled) by the other nation, or by any other nation when other is null.
	/// </summary>
	private bool Borders(Province province, Nation other, bool owned, bool overWater)
	{
		foreach (Province neighbour in province.Neighbours)
		{
			Nation holder = owned ? neighbour.OwnedBy : neighbour.ControlledBy;
			// Water neighbours are searched one level deeper with overWater false, so a crossing
			// spans at most one water province.
			if (holder != null && holder != base.GetComponent<Nation>() && (other == null || holder == other) || overWater && neighbour.Terrain.Water && this.Borders(neighbour, other, owned, false))
			{
				return true;
			}
		}
		return false;
	}

	public float GuessArmyOrgAlliance(Nation nation)
	{
		float org = 0f;
		// Sums the army organisation of the nation and all its allies.
		foreach (Nation member in this.GetAlliance(nation))
		{
			org += WorldController.Instance.GetTotalArmyOrg(member);
		}
		return org;
	}

	public float GuessArmySupplyUsageAlliance(Nation nation)
	{
		float usage = 0f;
		foreach (Nation member in this.GetAlliance(nation))
		{
			foreach (Division division in WorldController.Instance.GetDivisionsOf(member))
			{
				usage += division.SupplyUsage;
			}
		}
		return usage;
	}

	/// <summary>
	/// The nation and the members of its alliances.
	/// </summary>
	private HashSet<Nation> GetAlliance(Nation nation)
	{
		// The set starts with the nation itself, and the union drops duplicate members across
		// several alliances.
		HashSet<Nation> alliance = new HashSet<Nation> { nation };
		foreach (ContractAlliance contract in nation.Diplomacy.GetActiveContracts<ContractAlliance>())
		{
			alliance.UnionWith(contract.Members);
		}
		return alliance;
	}
}
