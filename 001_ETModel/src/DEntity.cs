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

        protected virtual void OnCreated()
        {
        }

        public override void SetDirty()
        {
            base.SetDirty();
            this.Container?.SetDirty(this.m_Index);
        }
    }
}
