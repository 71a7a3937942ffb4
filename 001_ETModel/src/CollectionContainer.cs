/*
 * Keeps a role's collectibles as child entities keyed by the class id written as a decimal string;
 * lookups turn the int id into that string (12 becomes "12"), and every child built or loaded is a
 * CollectionEns.
 */
namespace ETModel
{
    /// <summary>
    /// A role's collectibles (CollectionEns), each under its class id.
    /// </summary>
    public class CollectionContainer : IRoleContainer
    {
        public override string DataKey => RedisConst.KEY_USER_COLLECTION;

        public CollectionContainer(DDomain domain, DData db) : base(domain, db, true, true)
        {
        }

        protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
        {
            return CollectionEns.Create(this, index, entityDB, isDirty);
        }

        public CollectionEns Get(int id)
        {
            return this.Query<CollectionEns>(id.ToString());
        }

        public bool Contains(int id)
        {
            return this.Contains(id.ToString());
        }
    }
}
