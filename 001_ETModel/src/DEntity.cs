namespace ETModel
{
    /// <summary>
    /// One entry of a container, kept in the container's bag under its index.
    /// </summary>
    public class DEntity : DDirtyObject
    {
        public DContainer Container { get; }

        public DDomain Domain => this.Container?.Domain;

        public DEntity(DContainer container, string index, DData db, bool isDirty) : base(index, db, isDirty)
        {
            this.Container = container;
            this.OnCreated();
        }

        /// <summary>
        /// Runs once the entity is in its container.
        /// </summary>
        public virtual void Init()
        {
        }

        public override void SetDirty()
        {
            base.SetDirty();
            this.Container?.SetDirty(this.m_Index);
        }
    }
}
