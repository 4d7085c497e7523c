/// <summary>
/// Conquest aim; obsolete once allied with the target, or when the target is null or the aim
/// expires.
/// </summary>
public class LocalAimConquer : LocalAim
{
	public override bool IsObsolete()
	{
		return this.TargetNation == null || base.GetNation().Diplomacy.HasActive<ContractAlliance>(new Nation[]
		{
			base.GetNation(),
			this.TargetNation
		}) || base.IsObsolete();
	}
}
