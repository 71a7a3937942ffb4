/*
 * Mongo record holding a bill number under a numeric id; unknown stored fields are skipped.
 */
using MongoDB.Bson.Serialization.Attributes;

namespace ETModel
{
	[BsonIgnoreExtraElements]
	public class ReshipLog
	{
		[BsonId]
		public long Id;
		public string BillNo; //补单操作
	}
}
