namespace ETModel
{
    /// <summary>
    /// A server's own world data (a zone's ZoneWorld): a domain kept in one Redis hash named after
    /// it, each object under its DataKey, whose changes go out to the servers that keep a copy of
    /// it (ExportToReplica), are flushed, then saved.
    /// </summary>
    public abstract class ServerDomain : DDomain
    {
        private bool m_Unsaved;

        protected virtual RedisProxyComponent DB => Redis.COMMON;

        protected ServerDomain(string name) : base(name)
        {
        }

        /// <summary>
        /// Builds the domain from what its hash holds (empty when there is none yet).
        /// </summary>
        public static async ETTask<T> Create<T>() where T : ServerDomain, new()
        {
            T domain = new T();
            domain.Load(await domain.DB.LoadDDataAsync(domain.Name));
            return domain;
        }

        /// <summary>
        /// What a copy on another server is built or refreshed from: the whole domain, or what
        /// changed since the last Flush (null when nothing did); each object's bag a copy, so what
        /// the sender filters out (ZoneWorldSystem's 跨服过滤) stays in the domain.
        /// </summary>
        public DData ExportToReplica(bool incremental)
        {
            if (incremental && !this.IsDirty)
            {
                return null;
            }

            DData result = incremental ? this.ExportDirties() : this.ExportToDbase();
            foreach (string key in new System.Collections.Generic.List<string>(result.Keys))
            {
                if (result[key] is DData data)
                {
                    result[key] = new DData(data);
                }
            }
            return result;
        }

        /// <summary>
        /// The changes went out: they are cleared, and the domain waits to be saved.
        /// </summary>
        public void Flush()
        {
            if (!this.IsDirty)
            {
                return;
            }

            this.ExportToUpdate();
            this.m_Unsaved = true;
        }

        /// <summary>
        /// Writes the domain back to its hash when it changed since the last save.
        /// </summary>
        public async ETTask SaveAsync()
        {
            if (!this.m_Unsaved)
            {
                return;
            }

            this.m_Unsaved = false;
            this.TakeRemoved(); // each object is saved whole, its removed keys with it
            await this.DB.SaveDDataAsync(this.Name, this.ExportToDbase());
        }
    }
}
