/*
 * Database proxy whose Database name is fixed to "Common".
 */
namespace ETHotfix
{
	/// <summary>
	/// 公共数据库
	/// </summary>
	public class MongoCommonDB : AMongoDBProxy
	{
		public MongoCommonDB()
		{
			this.Database = "Common";
		}
	}
}
