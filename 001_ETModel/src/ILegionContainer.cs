namespace ETModel
{
    /// <summary>
    /// A container of a legion (members, strongholds, red packets), saved under its DataKey in the
    /// legion's data.
    /// </summary>
    public abstract class ILegionContainer : DContainer
    {
        public new Legion Domain => (Legion)base.Domain;

        protected ILegionContainer(DDomain domain, DData db, bool isDirty, bool fromDomain) : base(domain, db, isDirty, fromDomain)
        {
        }
    }
}
