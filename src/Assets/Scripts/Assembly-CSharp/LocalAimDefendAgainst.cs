/// <summary>
/// Defence aim; obsolete when the target is null, a non-aggression pact or alliance exists, the
/// target's aggressiveness is zero, or the aim expires.
/// </summary>
public class LocalAimDefendAgainst : LocalAim
{
	public override bool IsObsolete()
	{
		return this.TargetNation == null || base.GetNation().Diplomacy.HasActive<ContractNonAggression>(new Nation[]
		{
			base.GetNation(),
			this.TargetNation
		}) || base.GetNation().Diplomacy.HasActive<ContractAlliance>(new Nation[]
		{
			base.GetNation(),
			this.TargetNation
		}) || this.TargetNation.Diplomacy.Aggressiveness == 0f || base.IsObsolete();
	}
}
