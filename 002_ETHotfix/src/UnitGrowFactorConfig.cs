/*
 * Loads the unit growth factor table, where each row is one Level and LevelStep, and precomputes
 * running totals across rows. In OnInitialized the category zeroes the row returned for MaxId and
 * uses it as an accumulator while dict.Foreach visits every row. It copies the running totals into
 * each other row with Copy and groups all rows by Level and LevelStep in m_Groups. GetGold,
 * GetUnitExp and GetHeroDust compute costs as differences between two rows' totals. GetConfig,
 * GetLastConfig and GetNextConfig resolve a level and step to a row, with fallbacks. Instance is
 * set in EndInit.
 */
using ETModel;
using System;
using System.Collections.Generic;

namespace ETHotfix
{
    [Config(-1073741568)]
    public class UnitGrowFactorConfigCategory : ACategory<UnitGrowFactorConfig>
    {
        /// <summary>
        /// Maps Level to a map of LevelStep to row. Dictionary.Add throws if two rows share the
        /// same Level and LevelStep.
        /// </summary>
        private Dictionary<int, Dictionary<int, UnitGrowFactorConfig>> m_Groups;

        public static UnitGrowFactorConfigCategory Instance;

        protected override void OnInitialized()
        {
            base.OnInitialized();
            // The MaxId row doubles as the running accumulator, so its Total fields end up holding
            // sums over the rows visited rather than a snapshot of its own position.
            UnitGrowFactorConfig maxConfig = Get(MaxId);
            maxConfig.Init();
            m_Groups = new Dictionary<int, Dictionary<int, UnitGrowFactorConfig>>();
            dict.Foreach((key, value) =>
            {
                // Stats are summed only for keys above 1, so none of the key 1 row's Hp through
                // DodgeValue values are counted. The add happens before the Copy below, so a row's
                // stat totals include its own values.
                if (key > 1)
                {
                    maxConfig.TotalHp += value.Hp;
                    maxConfig.TotalAtn += value.Atn;
                    maxConfig.TotalInt += value.Int;
                    maxConfig.TotalDef += value.Def;
                    maxConfig.TotalRes += value.Res;

                    maxConfig.TotalHp2 += value.Hp2;
                    maxConfig.TotalAtn2 += value.Atn2;
                    maxConfig.TotalInt2 += value.Int2;
                    maxConfig.TotalDef2 += value.Def2;
                    maxConfig.TotalRes2 += value.Res2;

                    maxConfig.TotalHitValue += value.HitValue;
                    maxConfig.TotalDodgeValue += value.DodgeValue;
                }

                // Every other row copies the accumulator first and then adds its own Gold, UnitExp
                // and HeroDust. Its cost totals therefore cover only the rows visited before it,
                // and the MaxId row's own costs are never added. For example, if keys 1, 2 and 3
                // are visited in order with Gold 10, 20 and 30 and MaxId is 3, row 1 gets
                // TotalGold 0, row 2 gets 10 and the accumulator ends at 30.
                if (value != maxConfig)
                {
                    value.Copy(maxConfig);
                    maxConfig.TotalGold += value.Gold;
                    maxConfig.TotalUnitExp += value.UnitExp;
                    maxConfig.TotalHeroDust += value.HeroDust;
                }

                // Every row is grouped, including the MaxId row.
                if (!m_Groups.TryGetValue(value.Level, out Dictionary<int, UnitGrowFactorConfig> group))
                {
                    group = new Dictionary<int, UnitGrowFactorConfig>();
                    m_Groups.Add(value.Level, group);
                }
                group.Add(value.LevelStep, value);
            });
        }

        /// <summary>
        /// Treats a backward move, or either id missing from dict, as unavailable. Equal ids pass.
        /// </summary>
        private bool GetDisable(int lvId, int nextLvId)
        {
            if (nextLvId < lvId || !dict.ContainsKey(lvId) || !dict.ContainsKey(nextLvId))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Computes the cost of moving from row lvId to row lvId + growLvId as the difference of
        /// their TotalGold, narrowed from long to int. A step of 0 costs 0, and an unavailable move
        /// returns int.MaxValue. With the totals traced in OnInitialized, GetGold(1, 2) is 30 - 0 =
        /// 30, which is the Gold of rows 1 and 2.
        /// </summary>
        public int GetGold(int lvId, int growLvId)
        {
            if (growLvId == 0)
            {
                return 0;
            }

            var nextLvId = lvId + growLvId;

            if (GetDisable(lvId, nextLvId))
            {
                return int.MaxValue;
            }

            UnitGrowFactorConfig curConfig = Get(lvId);
            UnitGrowFactorConfig nextConfig = Get(nextLvId);
            return (int)(nextConfig.TotalGold - curConfig.TotalGold);
        }

        /// <summary>
        /// Follows the same pattern as GetGold, using TotalUnitExp.
        /// </summary>
        public int GetUnitExp(int lvId, int growLvId)
        {
            if (growLvId == 0)
            {
                return 0;
            }

            var nextLvId = lvId + growLvId;

            if (GetDisable(lvId, nextLvId))
            {
                return int.MaxValue;
            }

            UnitGrowFactorConfig curConfig = Get(lvId);
            UnitGrowFactorConfig nextConfig = Get(nextLvId);
            return (int)(nextConfig.TotalUnitExp - curConfig.TotalUnitExp);
        }

        /// <summary>
        /// Follows the same pattern as GetGold, using TotalHeroDust.
        /// </summary>
        public int GetHeroDust(int lvId, int growLvId)
        {
            if (growLvId == 0)
            {
                return 0;
            }

            var nextLvId = lvId + growLvId;

            if (GetDisable(lvId, nextLvId))
            {
                return int.MaxValue;
            }

            UnitGrowFactorConfig curConfig = Get(lvId);
            UnitGrowFactorConfig nextConfig = Get(nextLvId);
            return (int)(nextConfig.TotalHeroDust - curConfig.TotalHeroDust);
        }

        /// <summary>
        /// Tries an exact Level and LevelStep match first. A miss below the top Level with a known
        /// Level uses group[group.Count - 1], which looks up the LevelStep key equal to the group
        /// size minus one. For example, steps 0 to 4 give key 4, and if no step has that key the
        /// indexer throws KeyNotFoundException. A miss with an unknown Level below the top yields
        /// the GetMax row. A miss at or above the top Level returns the GetMax row without logging.
        /// </summary>
        public UnitGrowFactorConfig GetConfig(int level, int step)
        {
            var ret = m_Groups.Get(level, step);
            if (ret == null)
            {
                var config = GetMax();
                if (level < config.Level)
                {
                    if (m_Groups.TryGetValue(level, out var group))
                    {
                        ret = group[group.Count - 1];
                    }
                    else
                    {
                        ret = config;
                    }
                    // Logs the requested level and step together with the Level and LevelStep of
                    // the row actually returned.
                    Log.Error($"存在错误的等级：{level} {step},最终取等级{ret.Level} {ret.LevelStep}");
                }
                else
                {
                    ret = config;
                }
            }
            return ret;
        }

        /// <summary>
        /// Resolves the row through GetConfig and then takes the row with the preceding Id, falling
        /// back to Get(1) when that Id is absent. Neighbours are found by Id arithmetic, not by
        /// Level and LevelStep.
        /// </summary>
        public UnitGrowFactorConfig GetLastConfig(int level, int step)
        {
            UnitGrowFactorConfig growFactorConfig = GetConfig(level, step);
            UnitGrowFactorConfig lastConfig = Get(growFactorConfig.Id - 1);
            if (lastConfig == null)
            {
                return Get(1);
            }
            return lastConfig;
        }

        /// <summary>
        /// Mirrors GetLastConfig: returns the row with the next Id, or the GetMax row past the end.
        /// </summary>
        public UnitGrowFactorConfig GetNextConfig(int level, int step)
        {
            UnitGrowFactorConfig growFactorConfig = GetConfig(level, step);
            UnitGrowFactorConfig nextConfig = Get(growFactorConfig.Id + 1);
            if (nextConfig == null)
            {
                return GetMax();
            }
            return nextConfig;
        }

        /// <summary>
        /// Returns the number of LevelSteps stored for a Level, or 0 when the Level has no rows.
        /// </summary>
        public int GetLevelGroupCount(int level)
        {
            if (m_Groups.TryGetValue(level, out var group))
            {
                return group.Count;
            }

            return 0;
        }

        public override Type ConfigType
        {
            get
            {
                return typeof(UnitGrowFactorConfig);
            }
        }

        public override string ConfigFile
        {
            get
            {
                return "Unit/UnitGrowFactorConfig";
            }
        }

        public override void EndInit()
        {
            base.EndInit();
            // Instance is null until this runs.
            Instance = this;
        }
    }

    public partial class UnitGrowFactorConfig : IConfig
    {
        /// <summary>
        /// Running totals that are not loaded from the table. The category fills them through Init,
        /// Copy and direct adds on the accumulator row.
        /// </summary>
        public Fix64 TotalHp;
        public Fix64 TotalAtn;
        public Fix64 TotalInt;
        public Fix64 TotalDef;
        public Fix64 TotalRes;

        public Fix64 TotalHitValue;
        public Fix64 TotalDodgeValue;

        public Fix64 TotalHp2;
        public Fix64 TotalAtn2;
        public Fix64 TotalInt2;
        public Fix64 TotalDef2;
        public Fix64 TotalRes2;

        public long TotalGold;
        public long TotalUnitExp;
        public long TotalHeroDust;

        /// <summary>
        /// Zeroes the accumulator before summing starts.
        /// </summary>
        public void Init()
        {
            TotalHp = Fix64.zero;
            TotalAtn = Fix64.zero;
            TotalInt = Fix64.zero;
            TotalDef = Fix64.zero;
            TotalRes = Fix64.zero;

            TotalAtn2 = Fix64.zero;
            TotalInt2 = Fix64.zero;
            TotalDef2 = Fix64.zero;
            TotalRes2 = Fix64.zero;
            TotalHitValue = Fix64.zero;
            TotalDodgeValue = Fix64.zero;

            TotalGold = 0;
            TotalUnitExp = 0;
            TotalHeroDust = 0;
        }

        /// <summary>
        /// Overwrites all fifteen totals with those of other, and is used to snapshot the
        /// accumulator into each row.
        /// </summary>
        public void Copy(UnitGrowFactorConfig other)
        {
            TotalHp = other.TotalHp;
            TotalAtn = other.TotalAtn;
            TotalInt = other.TotalInt;
            TotalDef = other.TotalDef;
            TotalRes = other.TotalRes;

            TotalHp2 = other.TotalHp2;
            TotalAtn2 = other.TotalAtn2;
            TotalInt2 = other.TotalInt2;
            TotalDef2 = other.TotalDef2;
            TotalRes2 = other.TotalRes2;

            TotalHitValue = other.TotalHitValue;
            TotalDodgeValue = other.TotalDodgeValue;

            TotalGold = other.TotalGold;
            TotalUnitExp = other.TotalUnitExp;
            TotalHeroDust = other.TotalHeroDust;
        }

        /// <summary>
        /// Returns the cumulative total of the first stat set for an exact, case-sensitive name. An
        /// unknown or null name gives Fix64.one, whereas UnitGrowConfig.GetValue gives zero.
        /// </summary>
        public Fix64 GetValue(string type)
        {
            Fix64 value = Fix64.one;
            switch (type)
            {
                case "Hp":
                    value = TotalHp;
                    break;
                case "Atn":
                    value = TotalAtn;
                    break;
                case "Int":
                    value = TotalInt;
                    break;
                case "Def":
                    value = TotalDef;
                    break;
                case "Res":
                    value = TotalRes;
                    break;
                case "HitValue":
                    value = TotalHitValue;
                    break;
                case "DodgeValue":
                    value = TotalDodgeValue;
                    break;
            }
            return value;
        }

        /// <summary>
        /// Does the same lookup over the second-set totals, but only for the five base stats.
        /// HitValue, DodgeValue and unknown names all return Fix64.one.
        /// </summary>
        public Fix64 GetValue2(string type)
        {
            Fix64 value = Fix64.one;
            switch (type)
            {
                case "Hp":
                    value = TotalHp2;
                    break;
                case "Atn":
                    value = TotalAtn2;
                    break;
                case "Int":
                    value = TotalInt2;
                    break;
                case "Def":
                    value = TotalDef2;
                    break;
                case "Res":
                    value = TotalRes2;
                    break;
            }
            return value;
        }
    }

    public partial class UnitGrowFactorConfig
    {
        /// <summary>
        /// 等级
        /// </summary>
        protected Int32 m_Level;

        /// <summary>
        /// 等级1/100
        /// </summary>
        protected Int32 m_LevelStep;

        /// <summary>
        /// 生命
        /// </summary>
        protected Fix64 m_Hp;

        /// <summary>
        /// 攻击
        /// </summary>
        protected Fix64 m_Atn;

        /// <summary>
        /// 智力
        /// </summary>
        protected Fix64 m_Int;

        /// <summary>
        /// 防御
        /// </summary>
        protected Fix64 m_Def;

        /// <summary>
        /// 抗魔
        /// </summary>
        protected Fix64 m_Res;

        /// <summary>
        /// 生命
        /// </summary>
        protected Fix64 m_Hp2;

        /// <summary>
        /// 攻击
        /// </summary>
        protected Fix64 m_Atn2;

        /// <summary>
        /// 智力
        /// </summary>
        protected Fix64 m_Int2;

        /// <summary>
        /// 防御
        /// </summary>
        protected Fix64 m_Def2;

        /// <summary>
        /// 抗魔
        /// </summary>
        protected Fix64 m_Res2;

        /// <summary>
        /// 命中
        /// </summary>
        protected Fix64 m_HitValue;

        /// <summary>
        /// 闪避
        /// </summary>
        protected Fix64 m_DodgeValue;

        /// <summary>
        /// 金币
        /// </summary>
        protected Int32 m_Gold;

        /// <summary>
        /// 玩家经验
        /// </summary>
        protected Int32 m_UnitExp;

        /// <summary>
        /// 英雄碎片
        /// </summary>
        protected Int32 m_HeroDust;

        /// <summary>
        /// 英雄精华
        /// </summary>
        protected Int32 m_Essence;

        #region Publics

        /// <summary>
        /// 等级
        /// </summary>
        public Int32 Level
        {
            // Every getter calls Initialize first, so any read loads the whole row. The category's
            // OnInitialized reads these getters for each row and so loads every row.
            get
            {
                Initialize();
                
                return m_Level; 
            }
            protected set
            {
                m_Level = value;
            }
        }

        /// <summary>
        /// 等级1/100
        /// </summary>
        public Int32 LevelStep
        {
            get
            {
                Initialize();
                
                return m_LevelStep; 
            }
            protected set
            {
                m_LevelStep = value;
            }
        }

        /// <summary>
        /// 生命
        /// </summary>
        public Fix64 Hp
        {
            get
            {
                Initialize();
                
                return m_Hp; 
            }
            protected set
            {
                m_Hp = value;
            }
        }

        /// <summary>
        /// 攻击
        /// </summary>
        public Fix64 Atn
        {
            get
            {
                Initialize();
                
                return m_Atn; 
            }
            protected set
            {
                m_Atn = value;
            }
        }

        /// <summary>
        /// 智力
        /// </summary>
        public Fix64 Int
        {
            get
            {
                Initialize();
                
                return m_Int; 
            }
            protected set
            {
                m_Int = value;
            }
        }

        /// <summary>
        /// 防御
        /// </summary>
        public Fix64 Def
        {
            get
            {
                Initialize();
                
                return m_Def; 
            }
            protected set
            {
                m_Def = value;
            }
        }

        /// <summary>
        /// 抗魔
        /// </summary>
        public Fix64 Res
        {
            get
            {
                Initialize();
                
                return m_Res; 
            }
            protected set
            {
                m_Res = value;
            }
        }

        /// <summary>
        /// 生命
        /// </summary>
        public Fix64 Hp2
        {
            get
            {
                Initialize();

                return m_Hp2;
            }
            protected set
            {
                m_Hp2 = value;
            }
        }

        /// <summary>
        /// 攻击
        /// </summary>
        public Fix64 Atn2
        {
            get
            {
                Initialize();

                return m_Atn2;
            }
            protected set
            {
                m_Atn2 = value;
            }
        }

        /// <summary>
        /// 智力
        /// </summary>
        public Fix64 Int2
        {
            get
            {
                Initialize();

                return m_Int2;
            }
            protected set
            {
                m_Int2 = value;
            }
        }

        /// <summary>
        /// 防御
        /// </summary>
        public Fix64 Def2
        {
            get
            {
                Initialize();

                return m_Def2;
            }
            protected set
            {
                m_Def2 = value;
            }
        }

        /// <summary>
        /// 抗魔
        /// </summary>
        public Fix64 Res2
        {
            get
            {
                Initialize();

                return m_Res2;
            }
            protected set
            {
                m_Res2 = value;
            }
        }

        /// <summary>
        /// 命中
        /// </summary>
        public Fix64 HitValue
        {
            get
            {
                Initialize();
                
                return m_HitValue; 
            }
            protected set
            {
                m_HitValue = value;
            }
        }

        /// <summary>
        /// 闪避
        /// </summary>
        public Fix64 DodgeValue
        {
            get
            {
                Initialize();
                
                return m_DodgeValue; 
            }
            protected set
            {
                m_DodgeValue = value;
            }
        }

        /// <summary>
        /// 金币
        /// </summary>
        public Int32 Gold
        {
            get
            {
                Initialize();
                
                return m_Gold; 
            }
            protected set
            {
                m_Gold = value;
            }
        }

        /// <summary>
        /// 玩家经验
        /// </summary>
        public Int32 UnitExp
        {
            get
            {
                Initialize();
                
                return m_UnitExp; 
            }
            protected set
            {
                m_UnitExp = value;
            }
        }

        /// <summary>
        /// 英雄碎片
        /// </summary>
        public Int32 HeroDust
        {
            get
            {
                Initialize();
                
                return m_HeroDust; 
            }
            protected set
            {
                m_HeroDust = value;
            }
        }

        /// <summary>
        /// 英雄精华
        /// </summary>
        public Int32 Essence
        {
            get
            {
                Initialize();
                
                return m_Essence; 
            }
            protected set
            {
                m_Essence = value;
            }
        }
        #endregion

        public UnitGrowFactorConfig()
        {
            m_HasBonus = false;
        }

        /// <summary>
        /// Returns false without reading once m_Initialized is set. Otherwise it reads each column
        /// with the Query helper for its type and stores it through the protected setters, which do
        /// not re-enter this method, and base.Initialize supplies the result. Essence is loaded but
        /// takes no part in the running totals.
        /// </summary>
        public override bool Initialize()
        {
            if (m_Initialized)
            {
                return false;
            }

#pragma warning disable CS0162 // 检测到无法访问的代码
            Level = QueryInt("Level");
            LevelStep = QueryInt("LevelStep");
            Hp = QueryFix64("Hp");
            Atn = QueryFix64("Atn");
            Int = QueryFix64("Int");
            Def = QueryFix64("Def");
            Res = QueryFix64("Res");
            Hp2 = QueryFix64("Hp2");
            Atn2 = QueryFix64("Atn2");
            Int2 = QueryFix64("Int2");
            Def2 = QueryFix64("Def2");
            Res2 = QueryFix64("Res2");
            HitValue = QueryFix64("HitValue");
            DodgeValue = QueryFix64("DodgeValue");
            Gold = QueryInt("Gold");
            UnitExp = QueryInt("UnitExp");
            HeroDust = QueryInt("HeroDust");
            Essence = QueryInt("Essence");

#pragma warning restore CS0162 // 检测到无法访问的代码

            return base.Initialize();
        }
    }
}
