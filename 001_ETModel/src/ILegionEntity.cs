namespace ETModel
{
    /// <summary>
    /// One entry of a legion's container.
    /// </summary>
    public abstract class ILegionEntity : DEntity
    {
        public new Legion Domain => (Legion)base.Domain;

        /// <summary>
        /// Whether a replica of the legion (its copy on another server) may change the entry.
        /// </summary>
        protected virtual bool ReplicaWritable => false;

        protected ILegionEntity(DContainer container, string index, DData db, bool isDirty) : base(container, index, db, isDirty)
        {
        }
    }
}
