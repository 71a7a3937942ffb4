/*
 * Database proxy whose Database name is fixed to "Charge".
 */
namespace ETHotfix
{
	/// <summary>
	/// 充值数据库
	/// </summary>
	public class MongoChargeDB : AMongoDBProxy
	{
		public MongoChargeDB()
		{
			this.Database = "Charge";
		}
	}
}
