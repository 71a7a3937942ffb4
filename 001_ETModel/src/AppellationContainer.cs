/*
 * Holds a role's titles under KEY_USER_APPELLATION and builds an AppellationEns for each child
 * index.
 */
namespace ETModel
{
    /// <summary>
    /// 称号: the titles a role holds, by FigureItemConfig id.
    /// </summary>
    public class AppellationContainer : IRoleContainer
    {
        public override string DataKey => RedisConst.KEY_USER_APPELLATION;

        public AppellationContainer(DDomain domain, DData db) : base(domain, db, true, true)
        {
        }

        protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
        {
            return new AppellationEns(this, index, entityDB, isDirty);
        }

        /// <summary>
        /// The child index is the id as decimal text.
        /// </summary>
        public AppellationEns GetEns(int id)
        {
            return this.Query<AppellationEns>(id.ToString());
        }
    }
}
