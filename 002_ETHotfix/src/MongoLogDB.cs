/*
 * Log database proxy named per DistId, e.g. DistId 3 gives "Log_3".
 */
namespace ETHotfix
{
	/// <summary>
	/// 日志数据库
	/// </summary>
	public class MongoLogDB : AMongoDBProxy
	{
		public MongoLogDB()
		{
			this.Database = $"Log_{ETModel.App.DistId}";
		}
	}
}
