/*
 * Mongo record for one charge order, taken from a pool, holding account, channel, product, price
 * and state data. Updater gives the driver's update builder for partial updates, and ToString
 * renders the record as JSON.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Driver;

namespace ETModel
{
	[BsonIgnoreExtraElements]
	public class OrderLog: Pool<OrderLog>
	{
		[BsonId]
		public long Id;
		public string Account;
		public string Channel;
		public string Guid; //角色id
		public string Name; //角色名
		public string BillNo; //订单id
		public string OrderId; //提供渠道的订单id
		public bool Sandbox;
		public string Product; //充值物品
		public string GiftType;
		public int GiftId;
		public string Currency;
		public int Price; //充值价格, 单位USD, 美分
		public string DealCurrency; //结算币种
		public int DealPrice; //渠道实际结算
		public string PayMode; //支付方式（支付宝/微信/信用卡...)
		public int Dist; //渠道分成（美分）= Money * Dist / 10000
		/// <summary>
		/// Holds one of the OrderState constants.
		/// </summary>
		public int State; //订单状态 BillAPI.State
		public string Time; //下单时间
		public string OpTime; //最近操作时间
		public string Checksum; //回掉签名确认
		public string Memo; //备注字段，用来记录取消原因
		
		//--------- helper --------
		public static MongoDB.Driver.UpdateDefinitionBuilder<OrderLog> Updater => Builders<OrderLog>.Update;
		public override string ToString() => this.ToJson();

		/// <summary>
		/// A sandbox order is priced at 100 only when App.SupportSandbox is on. Otherwise the real
		/// Price is used even if Sandbox is true, which matches IsSandbox.
		/// </summary>
		public int GetPrice()
		{
			return this.Sandbox && App.SupportSandbox ? 100 : this.Price;
		}

		public bool IsSandbox()
		{
			return this.Sandbox && App.SupportSandbox;
		}
	}
}
