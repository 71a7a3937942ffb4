using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// An order operation of a role (OrderOperLog's codes, e.g. 502 a refund whose cost failed),
    /// kept in the charge log.
    /// </summary>
    public static class Log_ChargeOper
    {
        public static void Track(Role role, int oper, string billNo, string orderId, string memo)
        {
            OrderOperLog.Log(oper, role.Guid, billNo, orderId, memo);
        }
    }
}
