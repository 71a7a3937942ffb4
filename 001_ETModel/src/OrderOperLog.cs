/*
 * Appends an audit entry for a charge-order step to the charge Mongo collection. Log starts Save
 * without awaiting it, so the caller carries on at once. Save fills a pooled entity with a new id
 * and the current game time, then inserts it.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace ETModel
{
	[BsonIgnoreExtraElements]
	public class OrderOperLog: Pool<OrderOperLog>
	{
		/// <summary>
		/// Per the comments beside them, codes in the 100s mark completed steps and codes in the
		/// 500s mark failures.
		/// </summary>
		public const int Registered = 101; //注单完单
		public const int NotifyDone = 102; //回掉验证通过
		public const int Shipment = 103; //订单发货
		public const int RepayDone = 104; //补单完成

		public const int ConsumeFail = 502; //退单扣除橙钻失败
		public const int RefundFail = 504; //退单失败
		
		[BsonId]
		public long Id;
		public int Oper;   //COperId
		public string Guid;
		public string BillNo;
		public string OrderId;
		public string Memo;
		public string Time;
		
		public override string ToString() => this.ToJson();

		public static void Log(int oper, string guid, string billNo, string orderId = "", string memo = "")
		{
			Save(oper, guid, billNo, orderId, memo).Coroutine();
		}

		private static async ETVoid Save(int oper, string guid, string billNo, string orderId, string memo)
		{
			// The using block returns the entity to the pool after the insert, so the entity must
			// not be kept past this block.
			using (var entity = OrderOperLog.Take(true))
			{
				entity.Id = IdGenerater.GenerateId();
				entity.Oper = oper;
				entity.Guid = guid;
				entity.BillNo = billNo;
				entity.OrderId = orderId;
				entity.Memo = memo;
				entity.Time = DateMgr.Game.NowFormat;
				await Mongo.Charge.InsertAsync(entity);
			}
		}
	}
}
