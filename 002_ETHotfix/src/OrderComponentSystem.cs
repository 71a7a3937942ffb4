/*
 * Tracks payment orders per role guid. Each guid has a Redis hash holding an "owner" field plus
 * one field per bill number. In memory, Owners holds the owner records and Orders caches orders
 * that are paid but not yet awarded. In normal flow, Register asks the store's payment object to
 * register the purchase, Build saves a new order in state BUILD, Notify marks it SUCCESS and
 * caches it, and Verify marks it AWARDED and removes it from the cache. Notify and Verify both run
 * under a per-guid coroutine lock. LoadOrders restores the cache from Redis and deletes expired
 * orders.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class OrderComponentAwakeSystem : AwakeSystem<OrderComponent>
    {
        /// <summary>
        /// Forwards component awake to the extension Awake.
        /// </summary>
        public override void Awake(OrderComponent self)
        {
            self.Awake();
        }
    }

    [ObjectSystem]
    public class OrderComponentLoadSystem : LoadSystem<OrderComponent>
    {
        /// <summary>
        /// Forwards reload to the extension Load.
        /// </summary>
        public override void Load(OrderComponent self)
        {
            self.Load();
        }
    }

    public static partial class OrderComponentSystem
    {
        /// <summary>
        /// Values stored under an order's "state" field. In the code here an order moves BUILD →
        /// SUCCESS in Notify and SUCCESS → AWARDED in Verify.
        /// </summary>
        public class OrderState
        {
            /// <summary> 已创建 </summary>
            public const int BUILD = 0;
            /// <summary> 已支付 </summary>
            public const int SUCCESS = 1;
            /// <summary> 已失败 </summary>
            public const int FAILED = 2;
            /// <summary> 已过期 </summary>
            public const int EXPIRED = 3;
            /// <summary> 已发货 </summary>
            public const int AWARDED = 4;
        }
        /// <summary> 订单过期时间, 7天 </summary>
        public static int EXPIRED_TIME = 7 * 24 * 3600;

        #region 对外方法

        /// <summary>
        /// Returns "Charge_BadStore" when the store is unknown or not available to this role.
        /// Otherwise it passes the product price in cents for the currency to the store's Register
        /// and returns that result unchanged.
        /// </summary>
        public static async ETTask<DData> Register(this OrderComponent self, Role role, string store, string currency, ChargeConfig product, string giftType, int giftId, string giftName)
        {
            var payment = SingleComponent<StoreComponent>.Instance.Get(store);
            if (payment == null || !payment.CheckAvailable(role))
            {
                return ResponseUtil.CommonError("Charge_BadStore");
            }

            var result = await payment.Register(role, currency, product.ProductId, product.GetPriceCents(currency), giftType,
                giftId, giftName);
            return result;
        }

        /// <summary> 查询订单 </summary>
        public static async ETTask<DData> QueryOrder(this OrderComponent self, string guid, string billNo)
        {
            // Reads straight from Redis, not from the cache, so it also finds BUILD orders. It
            // returns null when the field is missing or empty.
            string value = await Redis.USER.GetHashAsync(HASH(guid), billNo);
            return string.IsNullOrEmpty(value) ? null : DData.FromRedis(value);
        }

        public static async ETTask UpdateOrder(this OrderComponent self, string guid, DData orders)
        {
            // Writes every field of the given DData into the guid's hash. Build uses this to save
            // an order and the owner in one call.
            await Redis.USER.SafeUpdateDDataAsync(HASH(guid), orders);
        }

        public static async ETTask UpdateOrder(this OrderComponent self, string guid, string billNo, DData order)
        {
            await Redis.USER.SafeSetHashAsync(HASH(guid), billNo, order.ToRedis());
        }

        public static async ETTask SyncOrders(this OrderComponent self, Role role)
        {
            await self.AssureLoad(role.Guid);
        }

        /// <summary>
        /// Builds a DData keyed by bill number from the cached paid orders. It returns null when
        /// the guid has none.
        /// </summary>
        public static DData GetNewOrders(this OrderComponent self, string guid)
        {
            if (!self.Orders.TryGetValue(guid, out var items) || items.Count == 0) return null;
            DData orders = new DData();
            foreach (var kvp in items)
            {
                orders.Set(kvp.Key, kvp.Value);
            }
            return orders;
        }

        public static DData GetNewOrder(this OrderComponent self, string guid, string billNo)
        {
            // Looks only in the cache, so it finds only orders that are in SUCCESS and not yet
            // verified.
            if (!self.Orders.TryGetValue(guid, out var items)) return null;
            if (!items.TryGetValue(billNo, out var data)) return null;
            return data;
        }

        public static OrderComponent.Owner GetOwner(this OrderComponent self, string guid)
        {
            return self.Owners.GetValue(guid);
        }

        public static ETTask<CoroutineLock> Wait(this OrderComponent self, string guid, string name)
        {
            // The lock key is derived from the guid under CoroutineLockType.Order, so Notify and
            // Verify for the same guid never interleave. name only labels the holder.
            return SingleEntity<CoroutineLockComponent>.Instance.Wait(CoroutineLockType.Order, RadixHelper.UID(guid), name);
        }
        #endregion

        #region 私有方法

        private static async ETTask AssureLoad(this OrderComponent self, string guid)
        {
            // An existing owner record means the guid has been loaded. Otherwise this waits on
            // self.Task for that guid.
            if (!self.Owners.ContainsKey(guid))
            {
                await self.Task.Wait(guid);
            }
        }

        /// <summary>
        /// Fields other than "owner" are bill numbers. SUCCESS orders go into the cache. Orders in
        /// any other state whose ctime is at least EXPIRED_TIME old are deleted from Redis; for
        /// example, ctime = now − 604800 gives ctime + 604800 &lt;= now, so it is expired. Orders
        /// that are neither paid nor expired stay only in Redis.
        /// </summary>
        private static async ETTask LoadOrders(this OrderComponent self, string guid)
        {
            var redisResult = await Redis.USER.LoadDDataAsync(HASH(guid));
            if (redisResult != null && redisResult.Count > 0)
            {
                // Owners.Add throws if the guid is already present, so LoadOrders expects the guid
                // not to be loaded yet.
                self.Owners.Add(guid, OrderComponent.Owner.Restore(redisResult.QueryData("owner")));
                redisResult.Remove("owner");
                if (redisResult.Count > 0)
                {
                    List<string> expiredList = null;
                    long now = DateMgr.Game.Now;
                    foreach (string offlineGuid in redisResult.Keys)
                    {
                        DData order = redisResult.QueryData(offlineGuid);
                        int state = order.QueryInt("state", OrderState.BUILD);
                        if (state == OrderState.SUCCESS)
                        {
                            self.Orders.Add(guid, offlineGuid, order);
                        }
                        else if (order.QueryLong("ctime") + EXPIRED_TIME <= now)
                        {
                            if (expiredList == null)
                            {
                                expiredList = Pools.GetList<string>();
                            }
                            expiredList.Add(offlineGuid);
                        }
                    }
                    // Runs even when nothing expired; RemoveExpired then does nothing. The pooled
                    // list is released only after the Redis delete finishes.
                    self.RemoveExpired(guid, expiredList).Coroutine();
                }
            }
        }

        private static async ETVoid RemoveExpired(this OrderComponent self, string guid, List<string> removed)
        {
            if (removed != null)
            {
                await Redis.USER.SafeRemoveMultiHashAsync(HASH(guid), removed);
                Pools.Release(removed);
            }
        }

        /// <summary>
        /// Returns true when an owner record was just created, and otherwise returns whatever
        /// Refresh reports for the existing one. Build uses this result to decide whether to save
        /// the owner.
        /// </summary>
        private static bool UpdateOwner(this OrderComponent self, Role role)
        {
            if (!self.Owners.TryGetValue(role.Guid, out var owner))
            {
                owner = OrderComponent.Owner.Create(role);
                self.Owners.Add(owner.Guid, owner);
                return true;
            }
            return owner.Refresh(role);
        }

        /// <summary>
        /// Per-guid Redis hash key, built from the guid and "order".
        /// </summary>
        private static string HASH(string guid) => RedisConst.GenerateKey(guid, "order");
        #endregion

        #region 公共指令

        /// <summary> 提交支付 </summary>
        public static async ETTask Build(this OrderComponent self, Role role, string store, string billNo, string product,
            string currency, int price, string giftType, int giftId, string giftName)
        {
            // The new order starts in BUILD with ctime set to now; LoadOrders later measures
            // expiry from ctime.
            var order = new DData();
            order.Set("store", store);
            order.Set("billNo", billNo);
            order.Set("product", product);
            order.Set("currency", currency);
            order.Set("price", price);
            order.Set("giftt", giftType);
            order.Set("gifti", giftId);
            order.Set("state", OrderState.BUILD);
            order.Set("ctime", DateMgr.Game.Now);
            // The gift name is stored only when charge records are enabled, which is the same flag
            // Notify checks before reading "gname".
            if (VER.EnableChargeRecord)
            {
                order.Set("gname", giftName);
            }

            // A new or changed owner is saved in the same hash update as the order. Otherwise only
            // the order's field is written.
            if (self.UpdateOwner(role))
            {
                var bitch = new DData();
                bitch.Set(billNo, order);
                bitch.Set("owner", self.Owners[role.Guid].Export());
                await self.UpdateOrder(role.Guid, bitch);
            }
            else
            {
                await self.UpdateOrder(role.Guid, billNo, order);
            }

            var dLog = new DData();
            dLog.Set("payment_cp_id", billNo);
            dLog.Set("payment_item", product);
            dLog.Set("payment_money", price);
            dLog.Set("money_type", currency);
            dLog.Set("gift_type", giftType);
            dLog.Set("gift_id", giftId);

            LogUtil.LogCharge(role, order);
        }

        /// <summary>
        /// Under the guid lock, takes the cached paid order, marks it AWARDED, saves it, logs it
        /// and drops it from the cache. It returns null when the order is not cached, so a second
        /// Verify of the same bill returns null.
        /// </summary>
        public static async ETTask<DData> Verify(this OrderComponent self, Role role, string billNo)
        {
            string guid = role.Guid;
            DData outData;
            using (await self.Wait(guid, "Verify"))
            {
                var order = self.GetNewOrder(guid, billNo);
                if (order == null)
                {
                    outData = null;
                }
                else
                {
                    order.Set("state", OrderState.AWARDED);
                    await self.UpdateOrder(guid, billNo, order);
                    LogUtil.LogCharge(role, order);
                    self.Orders.Remove(guid, billNo);
                    outData = order;
                }
            }
            return outData;
        }

        /// <summary>
        /// Looks the order up in Redis because a BUILD order is never in the cache. Only an order
        /// still in BUILD is processed, so a repeated notification returns false without changing
        /// anything.
        /// </summary>
        public static async ETTask<bool> Notify(this OrderComponent self, string guid, string billNo, string orderId, string payMode,
            string currency, int paid)
        {
            bool rs;
            using (await self.Wait(guid, "Notify"))
            {
                var order = await self.QueryOrder(guid, billNo);
                if (order == null)
                {
                    Log.Warning($"Can't find order({guid}/{billNo}).");
                    rs = false;
                }
                else if (order.QueryInt("state", OrderState.BUILD) != OrderState.BUILD)
                {
                    Log.Warning($"Order({guid}/{billNo}) has processed.");
                    rs = false;
                }
                else
                {
                    // Makes sure the owner is loaded before GetOwner is used in the charge log
                    // below.
                    await self.AssureLoad(guid);
                    order.Set("state", OrderState.SUCCESS);
                    order.Set("orderId", orderId);
                    order.Set("paym", payMode);
                    order.Set("payc", currency);
                    order.Set("paid", paid);
                    await self.UpdateOrder(guid, billNo, order);
                    LogUtil.LogCharge(self.GetOwner(guid), order);
                    // Caching the paid order is what allows Verify to find and award it.
                    self.Orders.Add(guid, billNo, order);

                    if (VER.EnableChargeRecord)
                    {
                        int price = order.QueryInt("price");
                        int giftId = order.QueryInt("gifti");
                        string giftType = order.QueryString("giftt");
                        string giftName = order.QueryString("gname");
                        Api.LogRecord.Send("p26", guid, orderId, currency, price, giftType, giftId, giftName);
                    }

                    rs = true;
                }
            }
            return rs;
        }
        #endregion
    }
}
