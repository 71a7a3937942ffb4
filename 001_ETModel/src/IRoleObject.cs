namespace ETModel
{
    /// <summary>
    /// An object of a role, saved under its DataKey in the role's data.
    /// </summary>
    public abstract class IRoleObject : DObject
    {
        public new Role Domain => (Role)base.Domain;

        protected IRoleObject(DDomain domain, DData db, bool isDirty, bool fromDomain) : base(domain, db, isDirty, fromDomain)
        {
        }
    }
}
