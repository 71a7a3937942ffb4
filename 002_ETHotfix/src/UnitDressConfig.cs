/*
 * Loads the unit dress table and indexes it for lookups by unit, by per-unit Index, by Id text and
 * by SaveKey, and builds a filtered, sorted shop list. UnitDressConfigCategory builds its two maps
 * once in OnInitialized from the inherited dict. It publishes itself through the static Instance
 * only in EndInit, so Instance is null before that. Each UnitDressConfig row loads its columns
 * lazily, because every property getter calls Initialize, which queries each column by name. The
 * row's OnInitialized turns the four wear pairs and the four obtain pairs into cached read-only
 * maps, which AppendWearAdd and AppendHaveAdd merge into a caller's Fix64 attribute dictionary.
 */
using ETModel;
using System;
using System.Collections.Generic;

namespace ETHotfix
{
    [Config(-1073741568)]
    public class UnitDressConfigCategory : ACategory<UnitDressConfig>
    {
        /// <summary>
        /// Groups rows by UnitID, with each list keeping rows in the order dict.Foreach visited
        /// them. That order decides which row the Index-based GetUnitDress finds first when two
        /// rows of one unit share an Index.
        /// </summary>
        private Dictionary<int, List<UnitDressConfig>> m_Dictionary;

        /// <summary>
        /// Rows keyed by SaveKey, read by GetConfig and GetShopConfig. When two rows share a
        /// SaveKey, an error is logged and the row visited later replaces the earlier one.
        /// </summary>
        private Dictionary<int, UnitDressConfig> m_Configs;

        /// <summary>
        /// Largest SaveKey seen while indexing. It starts at the int default of 0, so it stays 0
        /// for an empty table or when no SaveKey is positive.
        /// </summary>
        private int m_MaxSaveKey;

        /// <summary>
        /// Null until EndInit assigns it.
        /// </summary>
        public static UnitDressConfigCategory Instance;

        public override Type ConfigType
        {
            get
            {
                return typeof(UnitDressConfig);
            }
        }

        public override string ConfigFile
        {
            get
            {
                return "Unit/UnitDressConfig";
            }
        }

        public override void EndInit()
        {
            base.EndInit();
            // Assigned after base.EndInit returns.
            Instance = this;
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();

            m_Dictionary = new Dictionary<int, List<UnitDressConfig>>();
            m_Configs = new Dictionary<int, UnitDressConfig>();
            dict.Foreach((key, value) =>
            {
                // The list for a unit is created when its first row is visited, and later rows of
                // that unit are appended to it.
                if (!m_Dictionary.ContainsKey(value.UnitID))
                {
                    m_Dictionary.Add(value.UnitID, new List<UnitDressConfig>());
                }
                m_Dictionary[value.UnitID].Add(value);

                if (value.SaveKey > m_MaxSaveKey)
                {
                    m_MaxSaveKey = value.SaveKey;
                }

                // The check runs before the indexer write below. The error names the row Id and
                // the clashing SaveKey, and the write then overwrites the earlier entry. For
                // example, if rows 5 and 9 both have SaveKey 3 and are visited in that order, row
                // 9 ends up in m_Configs.
                if (m_Configs.ContainsKey(value.SaveKey))
                {
                    Log.Error($"皮肤配置表[{value.Id}]存在相同的key请检查: {value.SaveKey}");
                }
                m_Configs[value.SaveKey] = value;
            });
        }

        /// <summary>
        /// Returns the internal list itself rather than a copy, so a caller that adds or removes
        /// items changes the index. Returns null when the unit has no dress rows.
        /// </summary>
        public List<UnitDressConfig> GetUnitDress(int unitid)
        {
            if (m_Dictionary.ContainsKey(unitid))
            {
                return m_Dictionary[unitid];
            }
            return null;
        }

        /// <summary>
        /// Scans the unit's rows in list order and returns the first one whose Index matches.
        /// Returns null if the unit is unknown or no row has that Index.
        /// </summary>
        public UnitDressConfig GetUnitDress(int unitid, int index)
        {
            if (m_Dictionary.ContainsKey(unitid))
            {
                foreach (UnitDressConfig dressConfig in m_Dictionary[unitid])
                {
                    if (dressConfig.Index == index)
                    {
                        return dressConfig;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Reverses GetDressModel by comparing model with each row's Id converted through ToString.
        /// The string == operator makes this an exact, ordinal, case-sensitive match. Returns null
        /// for an unknown unit or when nothing matches.
        /// </summary>
        public UnitDressConfig GetUnitDress(int unitid, string model)
        {
            if (m_Dictionary.ContainsKey(unitid))
            {
                foreach (UnitDressConfig dressConfig in m_Dictionary[unitid])
                {
                    if (dressConfig.Id.ToString() == model)
                    {
                        return dressConfig;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Index 0 returns oldDress at once without any lookup. Otherwise it returns the matching
        /// row's Id as text, and a missing row also falls back to oldDress. For example, index 2
        /// with a row whose Id is 1203 gives "1203", while index 7 with no such row returns
        /// oldDress unchanged.
        /// </summary>
        public string GetDressModel(int unitid, int index, string oldDress)
        {
            if (index == 0)
            {
                return oldDress;
            }

            UnitDressConfig unitDress = GetUnitDress(unitid, index);
            return unitDress?.Id.ToString() ?? oldDress;
        }

        /// <summary>
        /// Returns true when at least one of the unit's rows passes ItemOpenConfigCategory.IsEnable
        /// with the unit-based open-time flag. Returns false for an unknown unit or when every row
        /// is filtered out. It dereferences ItemOpenConfigCategory.Instance, so that instance must
        /// already be set.
        /// </summary>
        public bool IsHaveDress(int unitid)
        {
            if (m_Dictionary.ContainsKey(unitid))
            {
                var count = 0;
                foreach (var dressConfig in m_Dictionary[unitid])
                {
                    if (!ItemOpenConfigCategory.Instance.IsEnable(dressConfig.Id, ItemOpenSwitch.IgnoreOpenTimeForUnit(dressConfig.UnitID))) continue;
                    count++;
                }
                return count > 0;
            }
            return false;
        }

        /// <summary>
        /// Returns the internal UnitID map itself, so changes made through it affect every later
        /// lookup.
        /// </summary>
        public Dictionary<int, List<UnitDressConfig>> GetDressDic()
        {
            return m_Dictionary;
        }

        public int GetMaxSaveKey()
        {
            return m_MaxSaveKey;
        }

        /// <summary>
        /// The argument is treated as a SaveKey, not as a per-unit Index, because m_Configs is
        /// keyed by SaveKey. Returns null when no row has that key.
        /// </summary>
        public UnitDressConfig GetConfig(int index)
        {
            if (m_Configs.ContainsKey(index))
            {
                return m_Configs[index];
            }
            return null;
        }

        /// <summary>
        /// Builds a new list from all SaveKey-indexed rows, keeping rows with a positive Price that
        /// pass the same open check as IsHaveDress. A race of 0 keeps every race, and any other
        /// value keeps only rows whose Race equals it. For example, race 2 keeps a row with Price
        /// 100 and Race 2 but drops Race 3 rows and any row with Price 0.
        /// </summary>
        public List<UnitDressConfig> GetShopConfig(int race)
        {
            var ret = new List<UnitDressConfig>();
            foreach (var dressConfig in m_Configs.Values)
            {
                if (dressConfig.Price <= 0) continue;
                if (!ItemOpenConfigCategory.Instance.IsEnable(dressConfig.Id, ItemOpenSwitch.IgnoreOpenTimeForUnit(dressConfig.UnitID))) continue;
                if (race != 0 && dressConfig.Race != race) continue;
                ret.Add(dressConfig);
            }
            // Packs each row's Quality and UiSort into one ulong key through SetSortValueBits, so
            // a single SortQ call orders the list on both fields at once. How the two fields rank
            // against each other follows from the bit ranges passed to SortHelper.
            SortHelper.SortQ(ret, c =>
            {
                var value = 0UL;
                SortHelper.SetSortValueBits(ref value, 0, 20, c.Quality, true);             //Quality,从高到低
                SortHelper.SetSortValueBits(ref value, 20, 31, c.UiSort, false);             //UiSort,从小到大
                return value;
            }, true);
            return ret;
        }
    }

    public partial class UnitDressConfig : IConfig
    {
        /// <summary>
        /// Cached bonus maps, built in OnInitialized from the four wear column pairs and the four
        /// obtain column pairs.
        /// </summary>
        private IReadOnlyDictionary<string, float> m_WearAdds;
        private IReadOnlyDictionary<string, float> m_HaveAdds;

        /// <summary>
        /// Runs base.OnInitialized first. The attribute properties read below call Initialize in
        /// their getters, so the column values are loaded before the maps are built.
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();

            m_WearAdds = BuildAdds(WearAttr1, WearAttrValue1, WearAttr2, WearAttrValue2,
                                   WearAttr3, WearAttrValue3, WearAttr4, WearAttrValue4);
            m_HaveAdds = BuildAdds(GetAttr1, GetAttrValue1, GetAttr2, GetAttrValue2,
                                   GetAttr3, GetAttrValue3, GetAttr4, GetAttrValue4);
        }

        /// <summary>
        /// Calls Initialize before returning the cached map, so a row that has not been read yet is
        /// loaded first. The same cached instance is returned on every call, typed as read-only.
        /// </summary>
        public IReadOnlyDictionary<string, float> GetWearAdd()
        {
            Initialize();

            return m_WearAdds;
        }

        public IReadOnlyDictionary<string, float> GetHaveAdd()
        {
            Initialize();

            return m_HaveAdds;
        }

        /// <summary>
        /// Passes each wear bonus into attrs through AddValue, converting the stored float to Fix64
        /// first.
        /// </summary>
        public void AppendWearAdd(Dictionary<string, Fix64> attrs)
        {
            var wearAdd = GetWearAdd();
            foreach (var kv in wearAdd)
            {
                attrs.AddValue(kv.Key, (Fix64)kv.Value);
            }
        }

        /// <summary>
        /// Works like AppendWearAdd but merges the bonuses granted by owning the dress.
        /// </summary>
        public void AppendHaveAdd(Dictionary<string, Fix64> attrs)
        {
            var haveAdd = GetHaveAdd();
            foreach (var kv in haveAdd)
            {
                attrs.AddValue(kv.Key, (Fix64)kv.Value);
            }
        }

        /// <summary>
        /// Walks the four name/value pairs in order and skips any pair whose name is null. The
        /// dictionary is created only when the first named pair arrives. If none arrives, the
        /// result comes from MultiAttrConfigHelper.GetEmptyAttrs instead of null. For example,
        /// names "Hp", null, "Atn", null give a two-entry map.
        /// </summary>
        private static IReadOnlyDictionary<string, float> BuildAdds(
            string attr1, float value1,
            string attr2, float value2,
            string attr3, float value3,
            string attr4, float value4)
        {
            Dictionary<string, float> attrs = null;

            AppendAdd(ref attrs, attr1, value1);
            AppendAdd(ref attrs, attr2, value2);
            AppendAdd(ref attrs, attr3, value3);
            AppendAdd(ref attrs, attr4, value4);

            return attrs ?? MultiAttrConfigHelper.GetEmptyAttrs<float>();
        }

        /// <summary>
        /// attrs is passed by ref so the caller's variable receives the dictionary created on first
        /// use, and capacity 4 covers the four slots. Dictionary.Add throws ArgumentException if
        /// two slots name the same attribute.
        /// </summary>
        private static void AppendAdd(ref Dictionary<string, float> attrs, string attr, float value)
        {
            if (attr == null) return;

            if (attrs == null)
            {
                attrs = new Dictionary<string, float>(4);
            }

            attrs.Add(attr, value);
        }
    }

    public partial class UnitDressConfig
    {

        /// <summary>
        /// 服务器端支持数量
        /// </summary>
        protected Int32 m_SaveKey;

        /// <summary>
        /// 限定皮肤
        /// </summary>
        protected Boolean m_Limit;

        /// <summary>
        /// 战斗单位ID
        /// </summary>
        protected Int32 m_UnitID;

        /// <summary>
        /// 索引
        /// </summary>
        protected Int32 m_Index;

        /// <summary>
        /// 品质
        /// </summary>
        protected Int32 m_Quality;

        /// <summary>
        /// 转换物ID
        /// </summary>
        protected Int32 m_ConvItem;

        /// <summary>
        /// 转换物数量
        /// </summary>
        protected Int32 m_ConvNum;

        /// <summary>
        /// 获得后加成属性1
        /// </summary>
        protected String m_GetAttr1;

        /// <summary>
        /// 获得后加成值1
        /// </summary>
        protected Single m_GetAttrValue1;

        /// <summary>
        /// 获得后加成属性2
        /// </summary>
        protected String m_GetAttr2;

        /// <summary>
        /// 获得后加成值2
        /// </summary>
        protected Single m_GetAttrValue2;

        /// <summary>
        /// 获得后加成属性3
        /// </summary>
        protected String m_GetAttr3;

        /// <summary>
        /// 获得后加成值3
        /// </summary>
        protected Single m_GetAttrValue3;

        /// <summary>
        /// 获得后加成属性4
        /// </summary>
        protected String m_GetAttr4;

        /// <summary>
        /// 获得后加成值4
        /// </summary>
        protected Single m_GetAttrValue4;

        /// <summary>
        /// 穿戴后加成属性1
        /// </summary>
        protected String m_WearAttr1;

        /// <summary>
        /// 穿戴后加成值1
        /// </summary>
        protected Single m_WearAttrValue1;

        /// <summary>
        /// 穿戴后加成属性2
        /// </summary>
        protected String m_WearAttr2;

        /// <summary>
        /// 穿戴后加成值2
        /// </summary>
        protected Single m_WearAttrValue2;

        /// <summary>
        /// 穿戴后加成属性3
        /// </summary>
        protected String m_WearAttr3;

        /// <summary>
        /// 穿戴后加成值3
        /// </summary>
        protected Single m_WearAttrValue3;

        /// <summary>
        /// 穿戴后加成属性4
        /// </summary>
        protected String m_WearAttr4;

        /// <summary>
        /// 穿戴后加成值4
        /// </summary>
        protected Single m_WearAttrValue4;

        /// <summary>
        /// 花费金币
        /// </summary>
        protected Int32 m_Price;

        /// <summary>
        /// 种族
        /// </summary>
        protected Int32 m_Race;

        /// <summary>
        /// 商店Ui的优先级排序
        /// </summary>
        protected Int32 m_UiSort;

        #region Publics

        /// <summary>
        /// 服务器端支持数量
        /// </summary>
        public Int32 SaveKey
        {
            // Each getter in this region calls Initialize before returning its field, so reading
            // any one property loads the whole row. The protected setters write the field directly
            // and are what Initialize uses to store each column.
            get
            {
                Initialize();
                
                return m_SaveKey; 
            }
            protected set
            {
                m_SaveKey = value;
            }
        }

        /// <summary>
        /// 限定皮肤
        /// </summary>
        public Boolean Limit
        {
            get
            {
                Initialize();
                
                return m_Limit; 
            }
            protected set
            {
                m_Limit = value;
            }
        }

        /// <summary>
        /// 战斗单位ID
        /// </summary>
        public Int32 UnitID
        {
            get
            {
                Initialize();
                
                return m_UnitID; 
            }
            protected set
            {
                m_UnitID = value;
            }
        }

        /// <summary>
        /// 索引
        /// </summary>
        public Int32 Index
        {
            get
            {
                Initialize();
                
                return m_Index; 
            }
            protected set
            {
                m_Index = value;
            }
        }

        /// <summary>
        /// 品质
        /// </summary>
        public Int32 Quality
        {
            get
            {
                Initialize();
                
                return m_Quality; 
            }
            protected set
            {
                m_Quality = value;
            }
        }

        /// <summary>
        /// 转换物ID
        /// </summary>
        public Int32 ConvItem
        {
            get
            {
                Initialize();
                
                return m_ConvItem; 
            }
            protected set
            {
                m_ConvItem = value;
            }
        }

        /// <summary>
        /// 转换物数量
        /// </summary>
        public Int32 ConvNum
        {
            get
            {
                Initialize();
                
                return m_ConvNum; 
            }
            protected set
            {
                m_ConvNum = value;
            }
        }

        /// <summary>
        /// 获得后加成属性1
        /// </summary>
        public String GetAttr1
        {
            get
            {
                Initialize();
                
                return m_GetAttr1; 
            }
            protected set
            {
                m_GetAttr1 = value;
            }
        }

        /// <summary>
        /// 获得后加成值1
        /// </summary>
        public Single GetAttrValue1
        {
            get
            {
                Initialize();
                
                return m_GetAttrValue1; 
            }
            protected set
            {
                m_GetAttrValue1 = value;
            }
        }

        /// <summary>
        /// 获得后加成属性2
        /// </summary>
        public String GetAttr2
        {
            get
            {
                Initialize();
                
                return m_GetAttr2; 
            }
            protected set
            {
                m_GetAttr2 = value;
            }
        }

        /// <summary>
        /// 获得后加成值2
        /// </summary>
        public Single GetAttrValue2
        {
            get
            {
                Initialize();
                
                return m_GetAttrValue2; 
            }
            protected set
            {
                m_GetAttrValue2 = value;
            }
        }

        /// <summary>
        /// 获得后加成属性3
        /// </summary>
        public String GetAttr3
        {
            get
            {
                Initialize();
                
                return m_GetAttr3; 
            }
            protected set
            {
                m_GetAttr3 = value;
            }
        }

        /// <summary>
        /// 获得后加成值3
        /// </summary>
        public Single GetAttrValue3
        {
            get
            {
                Initialize();
                
                return m_GetAttrValue3; 
            }
            protected set
            {
                m_GetAttrValue3 = value;
            }
        }

        /// <summary>
        /// 获得后加成属性4
        /// </summary>
        public String GetAttr4
        {
            get
            {
                Initialize();
                
                return m_GetAttr4; 
            }
            protected set
            {
                m_GetAttr4 = value;
            }
        }

        /// <summary>
        /// 获得后加成值4
        /// </summary>
        public Single GetAttrValue4
        {
            get
            {
                Initialize();
                
                return m_GetAttrValue4; 
            }
            protected set
            {
                m_GetAttrValue4 = value;
            }
        }

        /// <summary>
        /// 穿戴后加成属性1
        /// </summary>
        public String WearAttr1
        {
            get
            {
                Initialize();
                
                return m_WearAttr1; 
            }
            protected set
            {
                m_WearAttr1 = value;
            }
        }

        /// <summary>
        /// 穿戴后加成值1
        /// </summary>
        public Single WearAttrValue1
        {
            get
            {
                Initialize();
                
                return m_WearAttrValue1; 
            }
            protected set
            {
                m_WearAttrValue1 = value;
            }
        }

        /// <summary>
        /// 穿戴后加成属性2
        /// </summary>
        public String WearAttr2
        {
            get
            {
                Initialize();
                
                return m_WearAttr2; 
            }
            protected set
            {
                m_WearAttr2 = value;
            }
        }

        /// <summary>
        /// 穿戴后加成值2
        /// </summary>
        public Single WearAttrValue2
        {
            get
            {
                Initialize();
                
                return m_WearAttrValue2; 
            }
            protected set
            {
                m_WearAttrValue2 = value;
            }
        }

        /// <summary>
        /// 穿戴后加成属性3
        /// </summary>
        public String WearAttr3
        {
            get
            {
                Initialize();
                
                return m_WearAttr3; 
            }
            protected set
            {
                m_WearAttr3 = value;
            }
        }

        /// <summary>
        /// 穿戴后加成值3
        /// </summary>
        public Single WearAttrValue3
        {
            get
            {
                Initialize();
                
                return m_WearAttrValue3; 
            }
            protected set
            {
                m_WearAttrValue3 = value;
            }
        }

        /// <summary>
        /// 穿戴后加成属性4
        /// </summary>
        public String WearAttr4
        {
            get
            {
                Initialize();
                
                return m_WearAttr4; 
            }
            protected set
            {
                m_WearAttr4 = value;
            }
        }

        /// <summary>
        /// 穿戴后加成值4
        /// </summary>
        public Single WearAttrValue4
        {
            get
            {
                Initialize();
                
                return m_WearAttrValue4; 
            }
            protected set
            {
                m_WearAttrValue4 = value;
            }
        }

        /// <summary>
        /// 花费金币
        /// </summary>
        public Int32 Price
        {
            get
            {
                Initialize();
                
                return m_Price; 
            }
            protected set
            {
                m_Price = value;
            }
        }

        /// <summary>
        /// 种族
        /// </summary>
        public Int32 Race
        {
            get
            {
                Initialize();
                
                return m_Race; 
            }
            protected set
            {
                m_Race = value;
            }
        }

        /// <summary>
        /// 商店Ui的优先级排序
        /// </summary>
        public Int32 UiSort
        {
            get
            {
                Initialize();
                
                return m_UiSort; 
            }
            protected set
            {
                m_UiSort = value;
            }
        }
        #endregion

        public UnitDressConfig()
        {
            m_HasBonus = false;
        }

        /// <summary>
        /// Returns false at once when m_Initialized is already set, so repeat calls query nothing.
        /// Otherwise it reads each column by its name string with the Query helper for the column's
        /// type and stores the value through the protected setters. Those setters do not call
        /// Initialize, so loading never re-enters this method. The result of base.Initialize
        /// becomes the return value.
        /// </summary>
        public override bool Initialize()
        {
            if (m_Initialized)
            {
                return false;
            }

#pragma warning disable CS0162 // 检测到无法访问的代码
            SaveKey = QueryInt("SaveKey");
            Limit = QueryBoolean("Limit");
            UnitID = QueryInt("UnitID");
            Index = QueryInt("Index");
Quality = QueryInt("Quality");
            ConvItem = QueryInt("ConvItem");
            ConvNum = QueryInt("ConvNum");
            GetAttr1 = QueryString("GetAttr1");
            GetAttrValue1 = QueryFloat("GetAttrValue1");
            GetAttr2 = QueryString("GetAttr2");
            GetAttrValue2 = QueryFloat("GetAttrValue2");
            GetAttr3 = QueryString("GetAttr3");
            GetAttrValue3 = QueryFloat("GetAttrValue3");
            GetAttr4 = QueryString("GetAttr4");
            GetAttrValue4 = QueryFloat("GetAttrValue4");
            WearAttr1 = QueryString("WearAttr1");
            WearAttrValue1 = QueryFloat("WearAttrValue1");
            WearAttr2 = QueryString("WearAttr2");
            WearAttrValue2 = QueryFloat("WearAttrValue2");
            WearAttr3 = QueryString("WearAttr3");
            WearAttrValue3 = QueryFloat("WearAttrValue3");
            WearAttr4 = QueryString("WearAttr4");
            WearAttrValue4 = QueryFloat("WearAttrValue4");

            Price = QueryInt("Price");
            Race = QueryInt("Race");
            UiSort = QueryInt("UiSort");
#pragma warning restore CS0162 // 检测到无法访问的代码

            return base.Initialize();
        }
    }
}
