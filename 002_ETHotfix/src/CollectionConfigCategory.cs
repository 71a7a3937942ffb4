/*
 * Loads every collection row and then builds lookup tables over the rows that are not Disabled.
 * These hold a count and an id list per quality, attribute name to collection ids from both base
 * and fixed attributes, condition string to ids for condition-type fixed attributes, and condition
 * enum value to a set of ids. Building them reads CollectionAttrConfigCategory.Instance, so that
 * category must be loaded and published before this one runs OnInitialized. The getters return the
 * stored lists and dictionaries themselves, or null for an unknown key, so a caller that changes
 * them changes the index.
 */
using ETModel;
using System.Collections.Generic;
using System;

namespace ETHotfix
{
    [Config(-1073741568)]
    public class CollectionConfigCategory : ACategory<CollectionConfig>
    {
        private Dictionary<int, int> m_Count;//数量统计
        private Dictionary<string, List<int>> m_Tiggers;//属性触发数据
        private Dictionary<string, List<int>> m_RTiggers;
        private Dictionary<int, List<int>> m_QualityCollections;//品质收藏品
        private Dictionary<int, Dictionary<int, bool>> m_AttrCollections;
        public static CollectionConfigCategory Instance;

        protected override void OnInitialized()
        {
            base.OnInitialized();
            m_Count = new Dictionary<int, int>();
            m_Tiggers = new Dictionary<string, List<int>>();
            m_RTiggers = new Dictionary<string, List<int>>();
            m_QualityCollections = new Dictionary<int, List<int>>();
            m_AttrCollections = new Dictionary<int, Dictionary<int, bool>>();
            dict.Foreach((key, value) =>
            {
                var info = value;
                if (info.Disable)
                {
                    return;
                }
                // m_Count and m_QualityCollections are filled together, so a quality with a count
                // always has an id list of the same length.
                if (!m_Count.ContainsKey(info.Quality))
                {
                    m_Count[info.Quality]=0;
                }
                m_Count[info.Quality] += 1;

                if(!m_QualityCollections.ContainsKey(info.Quality))
                {
                    m_QualityCollections.Add(info.Quality, new List<int>());
                }
                m_QualityCollections[info.Quality].Add(info.Id);

                this.RefreshDData(info.FixedAttr, info.Id);

                // An id is appended once per reference, so a collection that lists the same
                // attribute name twice appears twice in that trigger list.
                foreach (var t in info.BaseAttr)
                {
                    var cnf = CollectionAttrConfigCategory.Instance.Get(t);
                    if (!m_Tiggers.ContainsKey(cnf.Attr))
                    {
                        m_Tiggers.Add(cnf.Attr, new List<int>());
                    }
                    m_Tiggers[cnf.Attr].Add(info.Id);
                }
                foreach (var t in info.FixedAttr)
                {
                    var cnf = CollectionAttrConfigCategory.Instance.Get(t) as CollectionAttrConfig;
                    if (!m_Tiggers.ContainsKey(cnf.Attr))
                    {
                        m_Tiggers.Add(cnf.Attr, new List<int>());
                    }
                    m_Tiggers[cnf.Attr].Add(info.Id);
                    if (cnf.Type == ArtifactAttrType.Condition)
                    {
                        if (!m_RTiggers.ContainsKey(cnf.Cond))
                        {
                            m_RTiggers.Add(cnf.Cond, new List<int>());
                        }
                        // Condition triggers are deduplicated, unlike the entries in m_Tiggers.
                        if(!m_RTiggers[cnf.Cond].Contains(info.Id))
                        {
                            m_RTiggers[cnf.Cond].Add(info.Id);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Adds id to the set of collections for each condition-type attribute in datas. Cond must
        /// parse as a GlobalAttrRequire name or number, or Enum.Parse throws. The inner dictionary
        /// acts as a set, so a repeat only rewrites true.
        /// </summary>
        private void RefreshDData(int[] datas, int id)
        {
            if (datas == null || datas.Length == 0)
                return;
            int count = datas.Length;
            for (int i = 0; i < count; i++)
            {
                CollectionAttrConfig cfg = CollectionAttrConfigCategory.Instance.Get(datas[i]) as CollectionAttrConfig;
                if (cfg.Type == ArtifactAttrType.Condition)
                {
                    GlobalAttrRequire gaRequire = (GlobalAttrRequire)System.Enum.Parse(typeof(GlobalAttrRequire), cfg.Cond);
                    if (!m_AttrCollections.ContainsKey((int)gaRequire))
                    {
                        m_AttrCollections.Add((int)gaRequire, new Dictionary<int, bool>());
                    }
                    m_AttrCollections[(int)gaRequire][id] = true;
                }
            }
        }

        /// <summary>
        /// Returns the stored set itself, not a copy, or null when no collection uses that
        /// condition.
        /// </summary>
        public Dictionary<int, bool> GetAttrCollections(int gaRequire)
        {
            if (m_AttrCollections.ContainsKey(gaRequire))
                return m_AttrCollections[gaRequire];
            return null;
        }

        public int GetCount(int quality)
        {
            if (m_Count.ContainsKey(quality))
            {
                return m_Count[quality];
            }
            return 0;
        }

        /// <summary>
        /// Counts the collections of a quality that a player can see now. pool is the remnant pool
        /// step for the player's server day plus one, and Limit-type collections assigned to a
        /// later pool are skipped. Every counted id must also pass ItemOpenConfigCategory.IsEnable.
        /// For example, step 1 gives pool 2, so a Limit collection in pool 3 is left out.
        /// </summary>
        public int GetCountCheckLimit(int quality, Player player)
        {
            if (m_Count.ContainsKey(quality))
            {
                int pool = RemnantPoolConfigCategory.Instance.GetStep(player.Daily.ServerDay, DateMgr.Game.Now) + 1;
                if (m_QualityCollections.ContainsKey(quality))
                {
                    int result = 0;
                    foreach (var id in m_QualityCollections[quality])
                    {
                        var cnf = Get(id);
                        if (cnf.Type == CollectType.Limit)
                        {
                            int poolId = RemnantPoolConfigCategory.Instance.GetCollectionInPool(id);
                            if (pool < poolId)
                            {
                                continue;
                            }
                        }

                        if (ItemOpenConfigCategory.Instance.IsEnable(id, false))
                        {
                            result++;
                        }
                    }
                    return result;
                }
            }
            return 0;
        }

        /// <summary>
        /// Asking for Special returns the stored list, which holds every type of that quality. Any
        /// other collectType builds a fresh list without the Special entries, so Common and Limit
        /// requests give the same result. An unknown quality returns null.
        /// </summary>
        public List<int> GetQualityCollections(int quality,CollectType collectType = CollectType.Common)
        {
            if (m_QualityCollections.ContainsKey(quality))
            {
                if (collectType == CollectType.Special)
                {
                    return m_QualityCollections[quality];                    
                }
                else 
                {
                    List<int> result = new List<int>();
                    foreach (var id in m_QualityCollections[quality])
                    {
                        var cnf = Get(id);
                        if (cnf.Type == CollectType.Special)
                        {
                            continue;
                        }

                        result.Add(id);
                    }
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// Keyed by attribute name; the list may hold the same id more than once.
        /// </summary>
        public List<int> GetTriggerCollections(string tip)
        {
            if (m_Tiggers.ContainsKey(tip))
                return m_Tiggers[tip];
            return null;
        }

        /// <summary>
        /// Keyed by the Cond string of condition-type fixed attributes, with each id listed once.
        /// </summary>
        public List<int> GetRTriggerCollections(string tip)
        {
            if (m_RTiggers.ContainsKey(tip))
                return m_RTiggers[tip];
            return null;
        }

        /// <summary>
        /// Runs each row's own Validate, which looks up that row's attribute ids.
        /// </summary>
        public override void Validate()
        {
            foreach (var cfg in this.Values)
            {
                cfg.Validate();
            }
        }

        public override Type ConfigType => typeof(CollectionConfig);

        public override string ConfigFile => "Collection/CollectionConfig";

        public override void EndInit()
        {
            base.EndInit();
            Instance = this;
        }
    }
}
