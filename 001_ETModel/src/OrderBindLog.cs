/*
 * Mongo record that pairs a string id with a bill number; unknown stored fields are skipped when
 * it is read.
 */
using MongoDB.Bson.Serialization.Attributes;

namespace ETModel
{
	[BsonIgnoreExtraElements]
	public class OrderBindLog
	{
		[BsonId]
		public string Id;
		public string BillNo;
	}
}
