using System.Collections.Generic;
using UnityEngine;

public class AIMain : MonoBehaviour
{
	public bool WorldIsDirty;
	public bool Char_ArmyType_Infanterist;
	public bool Char_ArmyType_Motorized;

	public void DoNextRound()
	{
		throw new System.NotImplementedException("AI (AIMain.DoNextRound)");
	}

	public int GetWarpoints(Nation enemy)
	{
		throw new System.NotImplementedException("Diplomacy (AIMain.GetWarpoints)");
	}

	public HashSet<Nation> GetNeighbours_Internal()
	{
		throw new System.NotImplementedException("AI (AIMain.GetNeighbours_Internal)");
	}

	public List<Province> GetControlledBorderProvinces_Internal(bool includeWater)
	{
		throw new System.NotImplementedException("AI (AIMain.GetControlledBorderProvinces_Internal)");
	}

	public List<Province> GetControlledBorderProvincesTo(Nation nation, bool includeWater)
	{
		throw new System.NotImplementedException("AI (AIMain.GetControlledBorderProvincesTo)");
	}

	public List<Province> GetOwnedBorderProvincesTo(Nation nation, bool includeWater)
	{
		throw new System.NotImplementedException("AI (AIMain.GetOwnedBorderProvincesTo)");
	}

	public float GuessArmyOrgAlliance(Nation nation)
	{
		throw new System.NotImplementedException("AI (AIMain.GuessArmyOrgAlliance)");
	}

	public float GuessArmySupplyUsageAlliance(Nation nation)
	{
		throw new System.NotImplementedException("AI (AIMain.GuessArmySupplyUsageAlliance)");
	}
}
