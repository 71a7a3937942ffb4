using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// A domain object holding entities by index; its bag keeps each entity's bag under the index.
    /// Changes are tracked per index: an update carries the changed entities' bags and null for the
    /// removed ones.
    /// </summary>
    public abstract class DContainer : DObject
    {
        private readonly Dictionary<string, DEntity> m_Entities = new Dictionary<string, DEntity>();
        private readonly HashSet<string> m_DirtyIndexes = new HashSet<string>();

        protected DContainer(DDomain domain, DData db, bool isDirty, bool fromDomain) : base(domain, db, isDirty, fromDomain)
        {
            foreach (string index in new List<string>(this.m_Data.Keys))
            {
                DData entityDB = this.m_Data.QueryData(index);
                if (entityDB == null)
                {
                    continue;
                }

                DEntity entity = this.DefaultCreateChildEntity(index, false, entityDB);
                if (entity != null)
                {
                    this.m_Entities[index] = entity;
                    this.OnAddEntity(entity, false);
                    entity.Init();
                }
            }
        }

        public ICollection<DEntity> Values => this.m_Entities.Values;

        public ICollection<string> Keys => this.m_Entities.Keys;

        public bool IsEmpty => this.m_Entities.Count == 0;

        /// <summary>
        /// Builds the entity for a bag of this container.
        /// </summary>
        protected virtual DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
        {
            return null;
        }

        /// <summary>
        /// Called after an entity comes in (isRemove false) or before it goes out.
        /// </summary>
        protected virtual void OnAddEntity(DEntity entity, bool isRemove)
        {
        }

        public bool Contains(string index)
        {
            return index != null && this.m_Entities.ContainsKey(index);
        }

        public DEntity Query(string index)
        {
            return index != null && this.m_Entities.TryGetValue(index, out DEntity entity) ? entity : null;
        }

        public T Query<T>(string index) where T : DEntity
        {
            return this.Query(index) as T;
        }

        /// <summary>
        /// Adds a new entity (replacing one under the same index) and marks it changed.
        /// </summary>
        public DEntity New(string index, DData db)
        {
            this.Remove(index);
            db ??= new DData();
            DEntity entity = this.DefaultCreateChildEntity(index, true, db);
            this.m_Data[index] = db;
            this.m_Entities[index] = entity;
            this.OnAddEntity(entity, false);
            entity.Init();
            this.SetDirty(index);
            return entity;
        }

        public bool Remove(string index)
        {
            if (index == null || !this.m_Entities.TryGetValue(index, out DEntity entity))
            {
                return false;
            }

            this.OnAddEntity(entity, true);
            this.m_Entities.Remove(index);
            this.TryRemove(index);
            this.SetDirty(index);
            return true;
        }

        /// <summary>
        /// Removes every entity (each counts as removed in the next update).
        /// </summary>
        public virtual void Clear()
        {
            foreach (string index in new List<string>(this.m_Entities.Keys))
            {
                this.Remove(index);
            }
        }

        public void SetDirty(string index)
        {
            this.m_DirtyIndexes.Add(index);
            this.SetDirty();
        }

        public override void ClearDirty()
        {
            base.ClearDirty();
            foreach (string index in this.m_DirtyIndexes)
            {
                this.Query(index)?.ClearDirty();
            }

            this.m_DirtyIndexes.Clear();
        }

        /// <summary>
        /// The changed entities' bags by index, null for the removed ones.
        /// </summary>
        public override DData ExportToUpdate()
        {
            DData data = new DData(this.m_DirtyIndexes.Count);
            foreach (string index in this.m_DirtyIndexes)
            {
                data[index] = this.Query(index)?.GetReadOnlyData();
            }

            return data;
        }
    }
}
