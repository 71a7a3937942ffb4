using ETModel;

namespace ETHotfix
{
    public static class ChargeServerComponentSystem
    {
        /// <summary>
        /// 订单签名: the checksum of an order's payment, made as the game server checks the charge
        /// notice's sign (StoreComponentSystem.MakeChecksum of the role, bill, channel order, pay
        /// mode, currency and amount paid).
        /// </summary>
        public static string MakeChecksum(this ChargeServerComponent self, OrderLog order)
        {
            return Security.MakeChecksum(order.Guid, order.BillNo, order.OrderId, order.PayMode, order.DealCurrency, order.DealPrice, "security");
        }

        /// <summary>
        /// 发货: the game server the order's role was made on is told the order is paid
        /// (CMD_C2G_NOTIFY_CHARGED, signed with the order's checksum), and ships it.
        /// </summary>
        public static void Delivery(this ChargeServerComponent self, OrderLog order)
        {
            GameServerConfig config = GameServerConfigCategory.Instance?.Get(order.Guid.AppId());
            if (config == null)
            {
                Log.Error($"Delivery: no game server for the role of bill {order.BillNo} ({order.Guid})");
                return;
            }
            DData args = new DData("guid", order.Guid, "billNo", order.BillNo, "orderId", order.OrderId, "paymode", order.PayMode,
                "currency", order.DealCurrency, "paid", order.DealPrice, "sign", order.Checksum);
            InnerCommand.Post(config.InnerIPPort, IMSGID.CMD_C2G_NOTIFY_CHARGED, args);
        }
    }
}
