/*
 * Keeps one secret-realm node's state, config, prefab, layer and cooldown. It also owns the
 * packing that turns chapter, map and node into one long IID and back. A State of 99 marks the
 * node as done, and SetDone writes or clears that marker. SecretMapAssignEns uses the same static
 * decoders, so both entity types depend on this one layout.
 */
namespace ETModel
{
    // 秘境节点
    public class SecretMapNodeEns : IRoleEntity
    {
        public long IID { get; private set; }

        /// <summary>
        /// Any other State value counts as not done, including the default 0.
        /// </summary>
        public const int Done = 99;

        public int State
        {
            get { return GetInt("st", 0); }
            set { SetInt("st", value); }
        }

        public bool IsDone
        {
            get { return State == Done; }
        }

        /// <summary>
        /// 配置ID
        /// </summary>
        public int Config
        {
            get { return GetInt("cfg", 0); }
            set { SetInt("cfg", value); }
        }

        /// <summary>
        /// 预制模型
        /// </summary>
        public string Prefab
        {
            get { return GetString("p", null); }
            set { SetString("p", value); }
        }

        /// <summary>
        /// 层
        /// </summary>
        public int Layer
        {
            get { return GetInt("l", 0); }
            set { SetInt("l", value); }
        }

        /// <summary>
        /// 泰勒新生CD
        /// </summary>
        public int CoolTime
        {
            get { return GetInt("ct", 0); }
            set { SetInt("ct", value); }
        }

        /// <summary>
        /// 章节
        /// </summary>
        public int Chapter
        {
            get { return GetChapter(IID); }
        }

        /// <summary>
        /// 地图
        /// </summary>
        public int Map
        {
            get { return GetMap(IID); }
        }

        /// <summary>设置完成</summary>
        public void SetDone(bool isDone)
        {
            if (IsDone == isDone)
                return;

            if (isDone)
            {
                State = Done;
            }
            else
            {
                if (State == Done)
                    Remove("st");
            }
        }
        public SecretMapNodeEns(DContainer container, string index, DData db)
            : base(container, index, db, true)
        {
        }

        protected override void OnCreated()
        {
            if (GetLong("IID", 0) <= 0)
            {
                IID = RadixHelper.UID(Index);
            }
        }

        /// <summary>
        /// 由章节、地图、节点计算IID：(章节*1000+地图)*100000000+节点，可反解析。
        /// </summary>
        /// <returns>IID</returns>
        public static long GetIID(int chapter, int map, int node)
        {
            // chapter*1000+map is computed in int and then multiplied by a long. Example: chapter
            // 3, map 12 and node 45 give 3012*100000000+45 = 301200000045. Map must stay below
            // 1000 and node below 100000000, or the decoders cannot recover them.
            return (chapter * 1000 + map) * 100000000L + node;
        }
        /// <summary>获取章节，（顺带IID）</summary>
        /// <returns>章节</returns>
        public static int GetChapter(long iid)
        {
            // Dividing by 1000 times the node factor strips both map and node: 301200000045 gives
            // 3.
            return (int)(iid / 100000000000);
        }
        /// <summary>获取关卡，（顺带IID）</summary>
        /// <returns>关卡</returns>
        public static int GetMap(long iid)
        {
            // 301200000045 / 100000000 = 3012, and 3012 % 1000 = 12.
            return (int)((iid / 100000000) % 1000);
        }
        /// <summary>获取节点，（顺带IID）</summary>
        /// <returns>节点</returns>
        public static int GetNode(long iid)
        {
            // The remainder keeps the low eight digits: 301200000045 gives 45.
            return (int)(iid % 100000000);
        }
        /// <summary>获取章节和关卡ID（顺带IID）</summary>
        /// <returns>关卡ID</returns>
        public static int GetChapterMap(long iid)
        {
            // Keeps chapter and map together as chapter*1000+map: 301200000045 gives 3012.
            return (int)(iid / 100000000);
        }
    }
}
