/*
 * On world entry, syncs the role's orders and waits for that to finish. It then tells the charge
 * component about new orders for the role's guid, so the notice follows the sync.
 */
using ETModel;
using System;

namespace ETHotfix
{
    [AsyncEvent]
    public class EnterWorld_Charge : AAsyncEvent<AsyncEvent.EnterWorld>
    {
        protected override async ETTask Run(AsyncEvent.EnterWorld arg)
        {
            await OrderComponentSystem.SyncOrders(SingleComponent<OrderComponent>.Instance, arg.Role);

            ChargeComponentSystem.NotifyNewOrder(SingleComponent<ChargeComponent>.Instance, arg.Role.Guid);
        }
    }
}
