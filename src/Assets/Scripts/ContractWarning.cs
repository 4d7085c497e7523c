/// <summary>
/// The sender warns the receiver: an AI that accepts it declares no war while it runs.
/// </summary>
public class ContractWarning : ContractGeneral
{
}
