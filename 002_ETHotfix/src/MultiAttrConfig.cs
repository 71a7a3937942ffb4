/*
 * Collects the numbered attribute columns of a config row into a map from attribute name to Fix64
 * value. AppendMultiCore reads the pairs Attr1/AttrValue1, Attr2/AttrValue2 and so on until a
 * value is not positive. BuildReadOnlyMulti returns one shared empty map for a row with no such
 * pair. Both base classes build their map once in OnInitialized and return it from GetAttrs after
 * calling Initialize. AppendAttrs merges one row's map into a dictionary the caller supplies.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace ETHotfix
{
    public static class MultiAttrConfigHelper
    {
        /// <summary>
        /// Keys for indexes 1 to 8 of the default names are built once; higher indexes are
        /// concatenated on each call.
        /// </summary>
        private const int CachedAttrCount = 8;

        private static readonly IndexedKey s_AttrKey = new IndexedKey("Attr", CachedAttrCount);
        private static readonly IndexedKey s_AttrValueKey = new IndexedKey("AttrValue", CachedAttrCount);

        public static IReadOnlyDictionary<string, Fix64> EmptyAttrs => EmptyAttrsCache<Fix64>.Instance;
        public static IReadOnlyDictionary<string, TValue> GetEmptyAttrs<TValue>() => EmptyAttrsCache<TValue>.Instance;

        public static IReadOnlyDictionary<string, Fix64> BuildReadOnlyMulti(ETModel.IConfig data, string kType = "Attr", string kValue = "AttrValue")
        {
            var attrs = AppendMultiCore(data, null, kType, kValue);
            return attrs ?? EmptyAttrs;
        }

        /// <summary>
        /// The first pair whose value is zero or less ends the scan, so later pairs are skipped
        /// even if positive; values 5, 0, 3 keep only the first. attrs is created only when a pair
        /// is found, so a row with none returns null. Each entry goes in through
        /// CollectionHelper.AddValue, keyed by the string in the matching Attr column.
        /// </summary>
        private static Dictionary<string, Fix64> AppendMultiCore(ETModel.IConfig data, Dictionary<string, Fix64> attrs, string kType, string kValue)
        {
            var i = 1;
            while (true)
            {
                var num = data.QueryFix64(s_AttrValueKey.Get(kValue, i));
                if (num <= 0)
                {
                    break;
                }

                if (attrs == null)
                {
                    attrs = new Dictionary<string, Fix64>();
                }
                ETModel.CollectionHelper.AddValue(attrs, data.QueryString(s_AttrKey.Get(kType, i)), num);
                ++i;
            }
            return attrs;
        }

        public static void AppendAttrs(IMultiAttrConfig data, Dictionary<string, Fix64> attrs)
        {
            foreach (var kv in data.GetAttrs())
            {
                ETModel.CollectionHelper.AddValue(attrs, kv.Key, kv.Value);
            }
        }

        /// <summary>
        /// One empty map per value type, created on first use and shared by every caller that gets
        /// an empty result.
        /// </summary>
        private static class EmptyAttrsCache<TValue>
        {
            public static readonly IReadOnlyDictionary<string, TValue> Instance = new Dictionary<string, TValue>();
        }

        private sealed class IndexedKey
        {
            private readonly string m_DefaultKey;
            private readonly string[] m_CachedKeys;

            public IndexedKey(string defaultKey, int count)
            {
                m_DefaultKey = defaultKey;
                m_CachedKeys = new string[count];
                for (var i = 0; i < count; ++i)
                {
                    m_CachedKeys[i] = defaultKey + (i + 1);
                }
            }

            /// <summary>
            /// The cache is used only for the default key and an index no larger than the cache
            /// size. Indexes start at 1, since index 0 with the default key would read position -1.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public string Get(string key, int index)
                => key == m_DefaultKey && index <= m_CachedKeys.Length ? m_CachedKeys[index - 1] : key + index;
        }
    }

    public class MultiAttrConfigBase: ETModel.IConfig, IMultiAttrConfig
    {
        private IReadOnlyDictionary<string, Fix64> m_Attrs;

        public IReadOnlyDictionary<string, Fix64> GetAttrs()
        {
            Initialize();
            return m_Attrs;
        }
        
        protected override void OnInitialized()
        {
            base.OnInitialized();
            m_Attrs = MultiAttrConfigHelper.BuildReadOnlyMulti(this);
        }
    }
    
    /// <summary>
    /// 一个属性组里面可以有多个 key
    /// </summary>
    public class IntGroupMultiAttrConfigBase : IntGroupConfig, IMultiAttrConfig
    {
        private IReadOnlyDictionary<string, Fix64> m_Attrs;

        public IReadOnlyDictionary<string, Fix64> GetAttrs()
        {
            Initialize();
            return m_Attrs;
        }
        
        protected override void OnInitialized()
        {
            base.OnInitialized();
            m_Attrs = MultiAttrConfigHelper.BuildReadOnlyMulti(this);
        }
    }
}
