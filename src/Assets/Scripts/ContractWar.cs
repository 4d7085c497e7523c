/// <summary>
/// The two members fight each other; in force as soon as it is sent.
/// </summary>
public class ContractWar : ContractGeneral
{
    public override bool CanBeSent(Nation sender, Nation receiver)
    {
        return base.CanBeSent(sender, receiver) && !sender.Diplomacy.HasActive<ContractAlliance>(sender, receiver) && !sender.Diplomacy.HasActive<ContractNonAggression>(sender, receiver);
    }
}
