public class ContractNonAggression : ContractGeneral
{
}
