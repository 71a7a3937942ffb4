namespace ETModel
{
    /// <summary>
    /// 充值: the role's charges, orders and store purchases (ChargeComponentSystem); a purchase is
    /// given only for a receipt its store verified as paid.
    /// </summary>
    public class ChargeComponent : SingleComponent<ChargeComponent>
    {
    }
}
