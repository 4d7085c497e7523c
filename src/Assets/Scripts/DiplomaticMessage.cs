/// <summary>
/// An offer, invitation or notice about a contract, shared by the sender's outgoing and the receiver's incoming messages.
/// </summary>
public class DiplomaticMessage
{
    public Nation Sender;
    public Nation Receiver;
    public ContractGeneral RelatedContract;
    public bool IsOffer;
    public bool IsInvitation;
    public bool Accepted;
    public bool Declined;
    public bool Canceled;
    public bool AlreadyProcessed;
}
