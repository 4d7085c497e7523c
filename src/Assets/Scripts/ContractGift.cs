public class ContractGift : ContractGeneral
{
}
