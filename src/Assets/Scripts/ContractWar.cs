public class ContractWar : ContractGeneral
{
}
