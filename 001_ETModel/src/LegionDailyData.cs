/*
 * Holds a legion's daily data under key "d"; its one property, Day, is an int in slot "day" read
 * with default 0.
 */
using MongoDB.Bson.Serialization.Attributes;
using ProtoBuf;

namespace ETModel
{
    public class LegionDailyData : ILegionObject
    {
        public override string DataKey => "d";

        public int Day // 这是Legion的Daily数据
        {
            get { return GetInt("day", 0); }
            set { SetInt("day", value); }
        }

        public LegionDailyData(DDomain domain, DData db) : base(domain, db)
        {
        }
    }
}
