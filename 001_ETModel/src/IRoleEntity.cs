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

        /// <summary>
        /// Takes another record's index and bag in place of its own, as if built from them (a team's
        /// copied data is read through one reused entity).
        /// </summary>
        public void Reimport(string index, DData db)
        {
            this.m_Index = index;
            this.m_Data = db ?? new DData();
            this.OnCreated();
        }
    }
}
