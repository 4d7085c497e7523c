using UnityEngine;

public class AIIndustry : AIAbstract
{
	public float GetNextSuppliesIP()
	{
		throw new System.NotImplementedException("AI (AIIndustry.GetNextSuppliesIP)");
	}
}
