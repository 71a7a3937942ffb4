using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// A role's secret map nodes that differ from the map's layout, each under its IID (chapter, map
    /// and node, SecretMapNodeEns.GetIID); indexed by chapter and by chapter and map.
    /// </summary>
    public class SecretMapNodeContainer : IRoleContainer
    {
        public override string DataKey => RedisConst.KEY_USER_SECRETMAP_NODE;

        private readonly MultiMap<int, long> m_Chapters = new MultiMap<int, long>();

        private readonly MultiMap<int, long> m_ChapterMaps = new MultiMap<int, long>();

        public SecretMapNodeContainer(DDomain domain, DData db) : base(domain, db, true, true)
        {
        }

        protected override DEntity DefaultCreateChildEntity(string index, bool isDirty, DData entityDB)
        {
            return new SecretMapNodeEns(this, index, entityDB);
        }

        protected override void OnAddEntity(DEntity entity, bool isRemove)
        {
            long iid = ((SecretMapNodeEns)entity).IID;
            int chapter = SecretMapNodeEns.GetChapter(iid);
            int chapterMap = SecretMapNodeEns.GetChapterMap(iid);
            if (isRemove)
            {
                this.m_Chapters[chapter].Remove(iid);
                this.m_ChapterMaps[chapterMap].Remove(iid);
            }
            else
            {
                this.m_Chapters.Add(chapter, iid);
                this.m_ChapterMaps.Add(chapterMap, iid);
            }
        }

        /// <summary>
        /// Builds the indexes again from the loaded nodes.
        /// </summary>
        public void Awake()
        {
            this.m_Chapters.Clear();
            this.m_ChapterMaps.Clear();
            foreach (DEntity entity in this.Values)
            {
                this.OnAddEntity(entity, false);
            }
        }

        public SecretMapNodeEns GetNodeByIID(long iid)
        {
            return this.Query<SecretMapNodeEns>(RadixHelper.UID(iid));
        }

        public SecretMapNodeEns GetNode(int chapter, int map, int node)
        {
            return this.GetNodeByIID(SecretMapNodeEns.GetIID(chapter, map, node));
        }

        /// <summary>
        /// The IIDs of a chapter's nodes, as a copy (callers remove nodes while going through it).
        /// </summary>
        public List<long> GetNodesByChapter(int chapter)
        {
            return new List<long>(this.m_Chapters[chapter]);
        }

        public List<long> GetNodesByChapterMap(int chapter, int map)
        {
            return new List<long>(this.m_ChapterMaps[chapter * 1000 + map]);
        }
    }
}
