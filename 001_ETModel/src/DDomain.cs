using System;
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// A saved whole (a role, a legion, a gameplay of a zone or area) made of objects and containers,
    /// each kept under its DataKey. Import builds them from the loaded data; the domain collects which
    /// of them changed.
    /// </summary>
    public abstract class DDomain
    {
        private readonly Dictionary<string, DObject> m_Objects = new Dictionary<string, DObject>();
        private readonly HashSet<DObject> m_Dirties = new HashSet<DObject>();

        public string Name { get; }

        protected DDomain(string name)
        {
            this.Name = name;
        }

        /// <summary>
        /// The keys the domain's data is saved under.
        /// </summary>
        protected virtual string[] DataKeys => Array.Empty<string>();

        protected abstract void Import(DData data);

        public static string KEY(int index)
        {
            return DData.KEY(index);
        }

        public bool IsDirty => this.m_Dirties.Count > 0;

        /// <summary>
        /// Drops what was loaded and builds the objects from the data (keyed by DataKey).
        /// </summary>
        public void Load(DData data)
        {
            this.Clear();
            this.Import(data ?? new DData());
        }

        public virtual void Clear()
        {
            this.m_Objects.Clear();
            this.m_Dirties.Clear();
        }

        public T AddDObject<T>(T value) where T : DObject
        {
            this.m_Objects[value.DataKey] = value;
            if (value.IsDirty)
            {
                this.m_Dirties.Add(value);
            }

            return value;
        }

        public T AddDContainer<T>(T value) where T : DContainer
        {
            return this.AddDObject(value);
        }

        public T GetDObject<T>(string key) where T : class
        {
            return key != null && this.m_Objects.TryGetValue(key, out DObject value) ? value as T : null;
        }

        public T GetDContainer<T>(string key) where T : class
        {
            return this.GetDObject<T>(key);
        }

        public virtual void SetDirty(DObject value)
        {
            this.m_Dirties.Add(value);
        }

        /// <summary>
        /// The keys each object removed since the last call, by DataKey (objects without any left out).
        /// </summary>
        public Dictionary<string, List<string>> TakeRemoved()
        {
            Dictionary<string, List<string>> removed = new Dictionary<string, List<string>>();
            foreach (DObject value in this.m_Objects.Values)
            {
                List<string> keys = value.TakeRemoved();
                if (keys?.Count > 0)
                {
                    removed[value.DataKey] = keys;
                }
            }

            return removed;
        }

        /// <summary>
        /// Every object's data by DataKey, to save whole.
        /// </summary>
        public DData ExportToDbase()
        {
            DData data = new DData(this.m_Objects.Count);
            foreach (DObject value in this.m_Objects.Values)
            {
                data[value.DataKey] = value.ExportToDbase();
            }

            return data;
        }

        /// <summary>
        /// The changes since the last update by DataKey, left in place (ExportToUpdate takes them).
        /// </summary>
        public DData ExportDirties()
        {
            DData data = new DData(this.m_Dirties.Count);
            foreach (DObject value in this.m_Dirties)
            {
                data[value.DataKey] = value.ExportToUpdate();
            }

            return data;
        }

        /// <summary>
        /// The changes since the last update by DataKey (see DObject and DContainer ExportToUpdate);
        /// clears them.
        /// </summary>
        public DData ExportToUpdate()
        {
            DData data = new DData(this.m_Dirties.Count);
            foreach (DObject value in this.m_Dirties)
            {
                data[value.DataKey] = value.ExportToUpdate();
                value.ClearDirty();
            }

            this.m_Dirties.Clear();
            return data;
        }
    }
}
