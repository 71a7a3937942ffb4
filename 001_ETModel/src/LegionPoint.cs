/*
 * Represents one stronghold of a legion, with its fields kept in the entity's stored data under
 * short keys p1 to p9 through typed getters and setters. Guid comes from the entity index and
 * Legion from the owning domain, while InBattle is a plain property outside that stored data.
 */
using System;
using NLog;

namespace ETModel
{
    public class LegionPoint : ILegionEntity
    {
        protected override bool ReplicaWritable => true;

        public LegionPoint(DContainer container, string index, DData db, bool isDirty)
            : base(container, index, db, isDirty)
        {
        }

        /// <summary>
        /// The index this point was created with doubles as its guid, which is how
        /// LegionPoints.GetPoint finds it.
        /// </summary>
        public string Guid
        {
            get { return m_Index; }
        }

        /// <summary>
        /// 当前在战斗中，是否被占领
        /// </summary>
        public long InBattle { get; set; }

        public string Legion
        {
            get { return Domain.Guid; }
        }
        /// <summary>
        /// 据点配置
        /// </summary>
        public int PointId
        {
            // Each property owns one key, since reusing a key for two properties would make them
            // overwrite each other. A missing key reads as the given default, which is 0 here.
            get { return GetInt("p1", 0); }
            set { SetInt("p1", value); }
        }

        /// <summary>
        /// 防守战力
        /// </summary>
        public long Power
        {
            get { return GetLong("p2", 0); }
            set { SetLong("p2", value); }
        }

        /// <summary>
        /// 评价
        /// </summary>
        public int Star
        {
            get { return GetInt("p3", 0); }
            set { SetInt("p3", value); }
        }

        /// <summary>
        /// 是否为NPC
        /// </summary>
        public bool IsRobot
        {
            get { return GetBoolean("p4", false); }
            set { SetBoolean("p4", value); }
        }

        /// <summary>
        /// 今日攻击次数
        /// </summary>
        public int MopUpTimes
        {
            get { return GetInt("p5", 0); }
            set { SetInt("p5", value); }
        }

        /// <summary>
        /// 防守成功次数
        /// </summary>
        public int DefSuccessTimes
        {
            get { return GetInt("p6", 0); }
            set { SetInt("p6", value); }
        }

        /// <summary>
        /// 上次攻击的时间
        /// </summary>
        public long UpdateTime
        {
            // UpdateTime is stored as a long under p7, so it reads 0 until it is first set.
            get { return GetLong("p7", 0); }
            set { SetLong("p7", value); }
        }

        /// <summary>
        /// 当日功勋值
        /// </summary>
        public int Score
        {
            get { return GetInt("p8", 0); }
            set { SetInt("p8", value); }
        }

        /// <summary>
        /// 今日剩余据点攻击次数
        /// </summary>
        public int AtkPointTimes
        {
            get { return GetInt("p9", 0); }
            set { SetInt("p9", value); }
        }
    }
}
