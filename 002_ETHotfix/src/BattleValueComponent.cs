/*
 * Keeps two battle-wide lookup helpers on a singleton component: a cache of number-to-string
 * conversions, and fixed sets of buff ids grouped under two special buff keys. Awake builds the
 * string cache first and then the buff sets. Each init step adds its own teardown to
 * m_DisposeAction, so OnDisposed runs the teardowns in that same order. The cache methods all lock
 * on the dictionary object itself.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class BattleValueAwakeSystem : AwakeSystem<BattleValueComponent>
    {
        public override void Awake(BattleValueComponent self)
        {
            self.Awake();
        }
    }


    [HideInHierarchy]
    public class BattleValueComponent : SingleComponent<BattleValueComponent>
    {
        #region 特殊Buff
        /// <summary>
        /// 敢电
        /// </summary>
        public const int GanDian = 10001;
        /// <summary>
        /// 易伤
        /// </summary>
        public const int YiChang = 10099;

        /// <summary>
        /// 易伤数据
        /// </summary>
        public HashSet<int> YiChangList;
        /// <summary>
        /// 敢电数据
        /// </summary>
        public HashSet<int> GanDianList;
        /// <summary>
        /// 特殊buff数据
        /// </summary>
        public Dictionary<int, HashSet<int>> SpecialBuffs;
        #endregion


        /// <summary>
        /// Multicast teardown chain filled by the Init methods; it is invoked once on disposal and
        /// then dropped so it cannot run twice.
        /// </summary>
        private Action m_DisposeAction;

        /// <summary>
        /// Keyed by long, so Int2Str and Long2Str share entries: Int2Str(42) and Long2Str(42)
        /// return the same cached string object.
        /// </summary>
        private Dictionary<long, string> m_NumberStringCache;

        public void Awake()
        {
            InitStringCache();
            InitSpecialBuff();
        }

        protected override void OnDisposed()
        {
            m_DisposeAction?.Invoke();
            m_DisposeAction = null;
            base.OnDisposed();
        }

        #region StringCache

        private void InitStringCache()
        {
            m_DisposeAction += DisposeStringCache;
            m_NumberStringCache = new Dictionary<long, string>();
        }

        private void DisposeStringCache()
        {
            lock (m_NumberStringCache)
            {
                m_NumberStringCache = null;
            }
        }

        /// <summary>
        ///  常用数字转字符串缓存
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public string Int2Str(int number)
        {
            lock (m_NumberStringCache)
            {
                // The int argument widens to a long key here, so it lands in the same slot that
                // Long2Str uses for the same value.
                if (!m_NumberStringCache.ContainsKey(number))
                {
                    string str = number.ToString();
                    m_NumberStringCache.Add(number, str);
                }
                return m_NumberStringCache[number];
            }
        }

        /// <summary>
        /// 转字符串缓存
        /// </summary>
        public string Long2Str(long number)
        {
            lock (m_NumberStringCache)
            {
                // One lookup serves the hit case; on a miss the number is converted once and
                // stored for later calls.
                if (m_NumberStringCache.TryGetValue(number, out string str))
                {
                    return str;
                }

                str = number.ToString();
                m_NumberStringCache.Add(number, str);
                return str;
            }
        }

        public void ClearStringCache()
        {
            lock (m_NumberStringCache)
            {
                // Drops every entry for both int and long callers; later calls convert and cache
                // again.
                m_NumberStringCache.Clear();
            }

        }

        #endregion

        #region SpecialBuff

        private void InitSpecialBuff()
        {
            m_DisposeAction += DisposeSpecialBuff;

            GanDianList = new HashSet<int>() { 110030298, 140090299, 170160199, 901120199 };
            // YiChangList ends up holding 101, 105 and every GanDianList id, so a lookup under
            // YiChang also matches all GanDian buffs.
            YiChangList = new HashSet<int>() { 101, 105 };
            foreach (int buffId in GanDianList)
            {
                YiChangList.Add(buffId);
            }
            // SpecialBuffs holds the same set objects as the two fields, so a change made through
            // either is seen through both.
            SpecialBuffs = new Dictionary<int, HashSet<int>>()
            {
                { GanDian, GanDianList },
                { YiChang, YiChangList },
            };
        }

        private void DisposeSpecialBuff()
        {
            YiChangList = null;
            GanDianList = null;
            SpecialBuffs = null;
        }

        #endregion


    }
}
