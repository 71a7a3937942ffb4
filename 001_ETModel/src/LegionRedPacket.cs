/*
 * Describes one legion red packet as an entity whose values sit in stored data under keys p1 to
 * p6, with its guid taken from the entity index.
 */
namespace ETModel
{
    /// <summary>
    /// 战队红包
    /// </summary>
    public class LegionRedPacket : ILegionEntity
    {
        public LegionRedPacket(DContainer container, string index, DData db, bool isDirty)
            : base(container, index, db, isDirty)
        {
        }

        /// <summary>
        /// 红包唯一Guid
        /// </summary>
        public string Guid
        {
            get { return m_Index; }
        }

        /// <summary>
        /// 红包玩家Guid
        /// </summary>
        public string PlayerGuid
        {
            get { return GetString("p1"); }
            set { SetString("p1", value); }
        }

        /// <summary>
        /// 红包玩家名字
        /// </summary>
        public string PlayerName
        {
            get { return GetString("p2"); }
            set { SetString("p2", value); }
        }

        /// <summary>
        /// 红包任务id
        /// </summary>
        public int TaskId
        {
            // These getters pass no default, so a missing key yields whatever GetInt or GetString
            // returns when no default is given.
            get { return GetInt("p3"); }
            set { SetInt("p3", value); }
        }

        /// <summary>
        /// 红包随机组id
        /// </summary>
        public int RandomId
        {
            get { return GetInt("p4"); }
            set { SetInt("p4", value); }
        }

        /// <summary>
        /// 红包生成时间
        /// </summary>
        public int CreateTime
        {
            // CreateTime is held as a 32-bit int and stored with SetInt, like the ids above.
            get { return GetInt("p5"); }
            set { SetInt("p5", value); }
        }

        /// <summary>
        /// 红包玩家PlayerData
        /// </summary>
        public DData PlayerData
        {
            // PlayerData stores a whole nested DData block under p6 rather than a single value.
            get { return GetData("p6"); }
            set { SetData("p6", value); }
        }
    }
}
