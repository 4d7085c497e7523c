/// <summary>
/// The two members do not attack each other: the AI declares no war on the other while it runs.
/// </summary>
public class ContractNonAggression : ContractGeneral
{
    public override bool CanBeSent(Nation sender, Nation receiver)
    {
        return base.CanBeSent(sender, receiver) && !sender.Diplomacy.HasActive<ContractWar>(sender, receiver);
    }
}
