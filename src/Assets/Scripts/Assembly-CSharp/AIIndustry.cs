using UnityEngine;

public class AIIndustry : AIAbstract
{
	/// <summary>
	/// Gives the army's supplies the industry points it needs and production the rest.
	/// </summary>
	public override void DoNextRound()
	{
		float possible = this.GetNation().Industry.GetPossibleSupplyIP();
		this.GetNation().Industry.SuppliesShare = possible > 0f ? this.GetNextSuppliesIP() / possible : 0f;
	}

	/// <summary>
	/// The industry points that the AI gives its army's supplies next round: what the army needs, as far as the industry can give it.
	/// </summary>
	public float GetNextSuppliesIP()
	{
		return Mathf.Clamp(this.GetNation().Industry.GetNeededSuppliesIP(), 0f, this.GetNation().Industry.GetPossibleSupplyIP());
	}
}
