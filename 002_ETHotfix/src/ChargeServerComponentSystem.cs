using ETModel;
using MongoDB.Driver;

namespace ETHotfix
{
    public static class ChargeServerComponentSystem
    {
        /// <summary>
        /// The charge server keeps its orders in the Charge database and has nothing to set up at its start or reload (a
        /// guess: no file shows what its Scanner scans, so none is started).
        /// </summary>
        public static void Awake(this ChargeServerComponent self)
        {
        }

        public static void Load(this ChargeServerComponent self)
        {
        }

        /// <summary>
        /// 注单: a game server's new bill (CMD_G2C_REGISTER_BILL, as AStore.RegisterBillNo sends it) is kept as an OrderLog
        /// in the Charge database, its bill number made from its id (QueryAsync reads it back so), signed as built.
        /// </summary>
        public static async ETTask<DData> RegisterBill(this ChargeServerComponent self, DData args)
        {
            OrderLog order = new OrderLog
            {
                Id = IdGenerater.GenerateId(),
                Account = args.QueryString("account"),
                Channel = args.QueryString("channel"),
                Guid = args.QueryString("guid"),
                Name = args.QueryString("name"),
                OrderId = args.QueryString("orderId"),
                Sandbox = args.QueryBoolean("sandbox"),
                Product = args.QueryString("product"),
                GiftType = args.QueryString("giftt"),
                GiftId = args.QueryInt("gifti"),
                Currency = args.QueryString("currency"),
                Price = args.QueryInt("price"),
                DealPrice = args.QueryInt("pay"),
                State = OrderState.Build,
                Time = DateMgr.Game.NowFormat,
            };
            order.BillNo = RadixHelper.UID(order.Id);
            order.Checksum = self.MakeChecksum(order);
            await Mongo.Charge.InsertAsync(order);
            OrderOperLog.Log(OrderOperLog.Registered, order.Guid, order.BillNo, order.OrderId);
            return new DData("billNo", order.BillNo, "price", order.Price);
        }

        /// <summary>
        /// 回调: a payment notice (CMD_P2C_NOTIFY_CHARGED, the store's name and its data) is verified by that store; the
        /// store's answer goes back to the notice's sender as "result".
        /// </summary>
        public static async ETTask<DData> NotifyCharged(this ChargeServerComponent self, DData args)
        {
            if (SingleComponent<StoreComponent>.Instance.Get(args.QueryString("store")) is not AStore store)
            {
                return ResponseUtil.CommonError("Charge_BadStore");
            }
            return new DData("result", await store.Verify(args.QueryData("data")));
        }

        /// <summary>
        /// 返利申请: a role's claim of its account's rebate (the rebate row's id, RebateLog's) is recorded once; "succ"
        /// answers whether this claim took it (a guess: no file shows the charge server's rebate table).
        /// </summary>
        public static async ETTask<DData> ApplyRebate(this ChargeServerComponent self, DData args)
        {
            long id = args.QueryLong("id");
            if (await Mongo.Charge.FindAsync<RebateLog>(x => x.Id == id) != null)
            {
                return new DData("succ", false);
            }
            await Mongo.Charge.InsertAsync(new RebateLog { Id = id, Role = args.QueryString("role"), State = RebateLog.StateApply, Time = DateMgr.Game.NowFormat });
            return new DData("succ", true);
        }

        /// <summary>
        /// 消费/退单/补单通知: the order of the notice (by bill number, else the role's channel order id) is set to the
        /// notice's state. A refund takes a paid or consumed order; a repay pays an order that is not refunded or consumed
        /// (by hand, "manual") and ships it again; a consume takes a paid order.
        /// </summary>
        public static async ETTask<DData> NotifyOrder(this ChargeServerComponent self, DData args, int state)
        {
            string billNo = args.QueryString("billNo");
            OrderLog order = !string.IsNullOrEmpty(billNo) ? await self.QueryAsync(billNo) : await self.QueryAsync(args.QueryString("role"), args.QueryString("orderId"));
            if (order == null)
            {
                return ResponseUtil.CommonError("Charge_OrderNoExist");
            }
            bool paid = order.State == OrderState.Paid || order.State == OrderState.Shipped;
            bool ok = state == OrderState.Refund ? paid || order.State == OrderState.Consumed : state == OrderState.Consumed ? paid : order.State != OrderState.Refund && order.State != OrderState.Consumed;
            if (!ok)
            {
                return ResponseUtil.CommonError("Charge_OrderBadState");
            }
            order.State = state;
            order.OpTime = DateMgr.Game.NowFormat;
            if (state == OrderState.Paid && !paid)
            {
                order.PayMode = "manual";
                order.Checksum = self.MakeChecksum(order);
            }
            await Mongo.Charge.UpdateAsync<OrderLog>(x => x.Id == order.Id, OrderLog.Updater.Set(x => x.State, order.State).Set(x => x.OpTime, order.OpTime)
                .Set(x => x.PayMode, order.PayMode).Set(x => x.Checksum, order.Checksum));
            if (state == OrderState.Paid)
            {
                self.Delivery(order);
            }
            return ResponseUtil.Success;
        }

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
