namespace ETModel
{
    /// <summary>
    /// One object of a domain, saved under its DataKey. Built from the domain's data (fromDomain: the
    /// bag under DataKey) or from its own bag.
    /// </summary>
    public abstract class DObject : DDirtyObject
    {
        public DDomain Domain { get; }

        public abstract string DataKey { get; }

        protected DObject(DDomain domain, DData db, bool isDirty, bool fromDomain) : base(null, null, isDirty)
        {
            this.Domain = domain;
            this.m_Index = this.DataKey;
            this.m_Data = (fromDomain ? db?.QueryData(this.DataKey) : db) ?? new DData();
            this.OnCreated();
        }

        public int Count => this.m_Data.Count;

        /// <summary>
        /// Removes every field (a season's data is dropped when it ends, a record object's on a new
        /// day or week).
        /// </summary>
        public void Clear()
        {
            foreach (string key in new System.Collections.Generic.List<string>(this.m_Data.Keys))
            {
                this.TryRemove(key);
            }
        }

        public override void SetDirty()
        {
            base.SetDirty();
            this.Domain?.SetDirty(this);
        }

        /// <summary>
        /// What the domain saves: the whole bag.
        /// </summary>
        public virtual DData ExportToDbase()
        {
            return this.m_Data;
        }

        /// <summary>
        /// What the domain sends after a change: the whole bag.
        /// </summary>
        public virtual DData ExportToUpdate()
        {
            return this.m_Data;
        }
    }
}
