/// <summary>
/// Relation aim; obsolete when the target is null, the relation reaches 100, an alliance exists, or
/// the aim expires.
/// </summary>
public class LocalAimImproveRelation : LocalAim
{
	public override bool IsObsolete()
	{
		return this.TargetNation == null || RelationController.Instance.GetRelation(base.GetNation(), this.TargetNation) >= 100f || base.GetNation().Diplomacy.HasActive<ContractAlliance>(new Nation[]
		{
			base.GetNation(),
			this.TargetNation
		}) || base.IsObsolete();
	}
}
