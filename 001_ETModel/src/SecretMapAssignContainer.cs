using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// A role's secret map assignments (artifacts or units sent out at a node), each under its IID
    /// (chapter, map and node, as SecretMapNodeEns.GetIID); indexed by chapter.
    /// </summary>
    public class SecretMapAssignContainer : IRoleContainer
    {
        public override string DataKey => RedisConst.KEY_USER_SECRETMAP_ASSIGN;

        private readonly MultiMap<int, long> m_Chapters = new MultiMap<int, long>();

        public SecretMapAssignContainer(DDomain domain, DData db) : base(domain, db, true, true)
        {
        }

        protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
        {
            return new SecretMapAssignEns(this, index, entityDB);
        }

        protected override void OnAddEntity(DEntity entity, bool isRemove)
        {
            SecretMapAssignEns ens = (SecretMapAssignEns)entity;
            if (isRemove)
            {
                this.m_Chapters[ens.Chapter].Remove(ens.IID);
            }
            else
            {
                this.m_Chapters.Add(ens.Chapter, ens.IID);
            }
        }

        /// <summary>
        /// Builds the chapter index again from the loaded assignments.
        /// </summary>
        public void Awake()
        {
            this.m_Chapters.Clear();
            foreach (DEntity entity in this.Values)
            {
                this.OnAddEntity(entity, false);
            }
        }

        public SecretMapAssignEns Get(long iid)
        {
            return this.Query<SecretMapAssignEns>(RadixHelper.UID(iid));
        }

        /// <summary>
        /// The IIDs of a chapter's assignments, as a copy.
        /// </summary>
        public List<long> GetAssignsByChapter(int chapter)
        {
            return new List<long>(this.m_Chapters[chapter]);
        }
    }
}
