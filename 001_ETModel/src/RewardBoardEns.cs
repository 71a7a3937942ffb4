/*
 * Stores one bounty task's state under short keys: config and description ids, state, start and
 * finish times, finish type and the units sent to sweep it. When the entity is created,
 * RadixHelper.UID turns its string index into the numeric IID.
 */
using System;

namespace ETModel
{
    // 悬赏任务（每个悬赏任务）
    public class RewardBoardEns : IRoleEntity
    {
        /// <summary>
        /// IID is a plain property, not a data key; it is rebuilt from Index on every creation
        /// instead of being read from stored data.
        /// </summary>
        public long IID { get; protected set; }
        /// <summary>悬赏任务配置表ID</summary>
        public int ConfigID
        {
            get { return GetInt("cfg", 0); }
            set { SetInt("cfg", value); }
        }

        /// <summary>悬赏任务描述ID</summary>
        public int DescID
        {
            get { return GetInt("id", 0); }
            set { SetInt("id", value); }
        }

        /// <summary>悬赏任务状态</summary>
        public int State
        {
            get { return GetInt("s", 0); }
            set { SetInt("s", value); }
        }

        /// <summary>悬赏任务结束时间</summary>
        public int FinishTime
        {
            get { return GetInt("et", 0); }
            set { SetInt("et", value); }
        }

        /// <summary>悬赏任务开始时间</summary>
        public int StartTime
        {
            get { return GetInt("st", 0); }
            set { SetInt("st", value); }
        }

        /// <summary>完成方式,对应the_finish_type表</summary>
        public int FinishType
        {
            get { return GetInt("t", 0); }
            set { SetInt("t", value); }
        }
        /// <summary>扫荡武魂Id</summary>
        public long[] Units
        {
            get { return GetLongArray("us"); }
            set { Set("us", value); }
        }

        /// <summary>
        /// Always passes true as isDirty to the base, unlike entities whose constructor lets the
        /// caller choose.
        /// </summary>
        public RewardBoardEns(DContainer container, string index, DData db)
            : base(container, index, db, true)
        {
        }

        protected override void OnCreated()
        {
            IID = RadixHelper.UID(Index);
        }
    }
}
