/// <summary>
/// No market trade between the members (MarketController asks for it).
/// </summary>
public class ContractTradeEmbargo : ContractGeneral
{
}
