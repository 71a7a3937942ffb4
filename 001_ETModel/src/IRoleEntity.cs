namespace ETModel
{
    /// <summary>
    /// One entry of a role's container.
    /// </summary>
    public abstract class IRoleEntity : DEntity
    {
        public new Role Domain => (Role)base.Domain;

        protected IRoleEntity(DContainer container, string index, DData db, bool isDirty) : base(container, index, db, isDirty)
        {
        }
    }
}
