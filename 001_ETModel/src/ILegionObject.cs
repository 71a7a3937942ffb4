namespace ETModel
{
    /// <summary>
    /// An object of a legion, saved under its DataKey in the legion's data.
    /// </summary>
    public abstract class ILegionObject : DObject
    {
        public new Legion Domain => (Legion)base.Domain;

        protected ILegionObject(DDomain domain, DData db) : base(domain, db, false, true)
        {
        }
    }
}
