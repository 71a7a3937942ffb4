/*
 * Base for trial nodes, holding a node id, storey, type and start flag under short keys.
 */
namespace ETModel
{
    /// <summary>
    /// 试炼节点
    /// </summary>
    public class TrialNodeEns : IRoleEntity
    {
        public int NodeId
        {
            get { return GetInt("Ni", 0); }
            set { SetInt("Ni", value); }
        }

        public int Storey
        {
            get { return GetInt("Sy", 0); }
            set { SetInt("Sy", value); }
        }

        public int Type
        {
            get { return GetInt("Te", 0); }
            set { SetInt("Te", value); }
        }

        /// <summary>
        /// 是否由客户端上传起点的
        /// </summary>
        public bool IsStart
        {
            get { return GetBoolean("IsStart", false); }
            set { SetBoolean("IsStart", value); }
        }

        /// <summary>
        /// Packs storey and node into one id as storey * 100 + node, e.g. storey 3, node 7 gives
        /// 307. Node must stay below 100 for ids to stay unique, and the product is computed as an
        /// int before it widens to long.
        /// </summary>
        public static long GetIID(int node, int storey)
        {
            return storey * 100 + node;
        }

        public TrialNodeEns(DContainer container, string index, DData db, bool isDirty) : base(container, index, db, isDirty)
        {
            // Do nothing
        }
    }
}
