namespace ETModel
{
    /// <summary>
    /// A container of a role (units, items, teams...), saved under its DataKey in the role's data.
    /// </summary>
    public abstract class IRoleContainer : DContainer
    {
        public new Role Domain => (Role)base.Domain;

        protected IRoleContainer(DDomain domain, DData db, bool isDirty, bool fromDomain) : base(domain, db, isDirty, fromDomain)
        {
        }
    }
}
