public class ContractTradeEmbargo : ContractGeneral
{
}
