using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 玩家收益属性: the player attributes (explore output, gold present addition, reward board points...)
    /// the role's collections, adventure levels and chips add up to, each under its name as a raw
    /// Fix64. Reset drops them all before they are added up again (PlayerExtension.FixPlayerAttrs).
    /// </summary>
    public class ProfitData : IRoleObject
    {
        public override string DataKey => RedisConst.KEY_USER_PROFIT;

        public ProfitData(DDomain domain, DData db) : base(domain, db, true, true)
        {
        }

        public Fix64 GetAttr(string attr)
        {
            return Fix64.New(this.GetLong(attr));
        }

        public int GetIntAttr(string attr)
        {
            return this.GetAttr(attr).int_value;
        }

        public void SetAttr(string attr, Fix64 value)
        {
            this.SetLong(attr, value.internal_value);
        }

        public void AddAttr(string attr, Fix64 value)
        {
            this.SetAttr(attr, this.GetAttr(attr) + value);
        }

        public void Reset()
        {
            foreach (string key in new List<string>(this.m_Data.Keys))
            {
                this.Remove(key);
            }
        }
    }
}
