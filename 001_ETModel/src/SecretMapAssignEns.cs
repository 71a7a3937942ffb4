/*
 * Records one secret-realm dispatch: its config, the units sent, start and end times and whether
 * it is complete. Chapter, map and node are not stored. They are decoded from IID with
 * SecretMapNodeEns's packing, so the index must encode them in that layout for these getters to
 * give meaningful values.
 */
namespace ETModel
{
    // 秘境探索分配
    public class SecretMapAssignEns : IRoleEntity
    {
        public long IID { get; private set; }

        /// <summary>
        /// 配置ID
        /// </summary>
        public int Config
        {
            get { return GetInt("cfg", 0); }
            set { SetInt("cfg", value); }
        }

        /// <summary>
        /// 派遣武魂List
        /// </summary>
        public long[] List
        {
            get { return GetLongArray("ls"); }
            set { Set("ls", value); }
        }

        /// <summary>
        /// 派遣开始时间
        /// </summary>
        public int StartTime
        {
            get { return GetInt("st", 0); }
            set { SetInt("st", value); }
        }

        /// <summary>
        /// 派遣结束时间
        /// </summary>
        public int EndTime
        {
            get { return GetInt("et", 0); }
            set { SetInt("et", value); }
        }

        /// <summary>是否完成</summary>
        public bool IsComplete
        {
            get { return GetBoolean("isc", false); }
            set { SetBoolean("isc", value); }
        }

        /// <summary>
        /// 章节
        /// </summary>
        public int Chapter
        {
            // Example: an IID of 301200000045 gives chapter 3, map 12 and node 45.
            get { return SecretMapNodeEns.GetChapter(IID); }
        }

        /// <summary>
        /// 地图
        /// </summary>
        public int Map
        {
            get { return SecretMapNodeEns.GetMap(IID); }
        }

        /// <summary>
        /// 节点
        /// </summary>
        public int Node
        {
            get { return SecretMapNodeEns.GetNode(IID); }
        }

        public SecretMapAssignEns(DContainer container, string index, DData db)
            : base(container, index, db, true)
        {
        }

        protected override void OnCreated()
        {
            // IID is computed from Index only when the stored "IID" key holds no positive value.
            if (GetLong("IID", 0) <= 0)
            {
                IID = RadixHelper.UID(Index);
            }
        }
    }
}
