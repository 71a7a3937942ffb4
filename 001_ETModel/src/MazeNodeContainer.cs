/*
 * Stores the nodes under the user maze-node Redis key and builds a MazeNodeEns for each loaded
 * entry; every lookup goes through Query with the id's text.
 */
namespace ETModel
{
    /// <summary>
    /// A role's maze nodes (MazeNodeEns), each under its node id.
    /// </summary>
    public class MazeNodeContainer : IRoleContainer
    {
        public override string DataKey => RedisConst.KEY_USER_MAZE_NODE;

        public MazeNodeContainer(DDomain domain, DData db) : base(domain, db, true, true)
        {
        }

        protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
        {
            return new MazeNodeEns(this, index, entityDB);
        }

        public MazeNodeEns GetNode(string id)
        {
            return this.Query<MazeNodeEns>(id);
        }

        /// <summary>
        /// An int id is looked up by its decimal text, so 7 and "7" find the same node.
        /// </summary>
        public MazeNodeEns GetNode(int id)
        {
            return this.GetNode(id.ToString());
        }
    }
}
