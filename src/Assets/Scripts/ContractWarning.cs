public class ContractWarning : ContractGeneral
{
}
