/*
 * Mongo record of a rebate amount in cents for an account and role, with state StateNull or
 * StateApply and an update builder for partial writes.
 */
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Driver;

namespace ETModel
{
    [BsonIgnoreExtraElements]
    public class RebateLog
    {
        public const int StateNull = 0; //当前不可申请
        public const int StateApply = 1; //申请中Applying

        [BsonId] public long Id;
        public string Account;
        public int Amount; //分
        public int State;
        public string Role;
        public string Time;

        //--------- helper --------
        public static UpdateDefinitionBuilder<RebateLog> Updater => Builders<RebateLog>.Update;
    }
}
