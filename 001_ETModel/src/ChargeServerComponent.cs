/*
 * Looks up charge orders in the charge Mongo collection. A single order is found by bill number or
 * by role plus channel order id. A role's orders can be listed all together or filtered to one
 * OrderState value. Every list query stops at 500 records. OnDisposed releases the held Scanner.
 */
using System.Collections.Generic;
using MongoDB.Driver;

namespace ETModel
{
    public class ChargeServerComponent : SingleComponent<ChargeServerComponent>
    {
        public Scanner Scanner;

        protected override void OnDisposed()
        {
            // The field is cleared after disposal, so a second disposal skips the scanner.
            this.Scanner?.Dispose();
            this.Scanner = null;
        }

        public async ETTask<OrderLog> QueryAsync(string billNo)
        {
            // RadixHelper.UID turns the bill number into the numeric document id, so this lookup
            // matches on the BsonId.
            return await Mongo.Charge.FindAsync<OrderLog>(x => x.Id == RadixHelper.UID(billNo));
        }
        
        public async ETTask<OrderLog> QueryAsync(string role, string orderId)
        {
            return await Mongo.Charge.FindAsync<OrderLog>(x => x.Guid == role && x.OrderId == orderId);
        }
        
        public async ETTask<List<OrderLog>> QueryRoleAllAsync(string guid)
        {
            // A role with more than 500 orders gets only part of them, and the same cap applies to
            // each state query below.
            return await Mongo.Charge.FindManyAsync<OrderLog>(x => x.Guid == guid, limit:500);
        }
        
        public async ETTask<List<OrderLog>> QueryRoleBuildAsync(string guid)
        {
            return await Mongo.Charge.FindManyAsync<OrderLog>(x => x.Guid == guid && x.State == OrderState.Build, limit:500);
        }
        public async ETTask<List<OrderLog>> QueryRolePaidAsync(string guid)
        {
            return await Mongo.Charge.FindManyAsync<OrderLog>(x => x.Guid == guid && x.State == OrderState.Paid, limit:500);
        }
        public async ETTask<List<OrderLog>> QueryRoleShippedAsync(string guid)
        {
            return await Mongo.Charge.FindManyAsync<OrderLog>(x => x.Guid == guid && x.State == OrderState.Shipped, limit:500);
        }
        public async ETTask<List<OrderLog>> QueryRoleRefundAsync(string guid)
        {
            return await Mongo.Charge.FindManyAsync<OrderLog>(x => x.Guid == guid && x.State == OrderState.Refund, limit:500);
        }
        public async ETTask<List<OrderLog>> QueryRoleConsumedAsync(string guid)
        {
            return await Mongo.Charge.FindManyAsync<OrderLog>(x => x.Guid == guid && x.State == OrderState.Consumed, limit:500);
        }
    }
}
