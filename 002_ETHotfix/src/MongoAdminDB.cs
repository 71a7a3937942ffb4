/*
 * Database proxy whose Database name is fixed to "WebAdmin".
 */
namespace ETHotfix
{
	/// <summary>
	/// Admin数据库
	/// </summary>
	public class MongoAdminDB : AMongoDBProxy
	{
		public MongoAdminDB()
		{
			this.Database = "WebAdmin";
		}
	}
}
