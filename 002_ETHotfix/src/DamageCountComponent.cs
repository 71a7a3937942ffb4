/*
 * Counts damage dealt, damage suffered and healing per unit for the player and enemy sides of one
 * battle, with a live rank per stat, side maxima, and totals against the field's DamageUnit. Team
 * units enter through InitData, RefreshTeam and AddUnit; monsters enter through the MonsterAppear
 * message. DamageCount messages update the source unit and reorder ranks, and UnitAliveState marks
 * deaths. Explore battles only sum type-0 damage per source in m_SelectionDamageStats. Export
 * freezes results into RecordDb, which list getters then prefer.
 */
using System.Collections.Generic;
using System.Linq;
using ETModel;
using static ETHotfix.BattleMsgExtend;

namespace ETHotfix
{
    /// <summary>
    /// 伤害记录组件，战斗结束后仍然需要，客户端、服务器都需要
    /// </summary>
    [HideInHierarchy]
    public class DamageCountComponent : BattleComponent
    {
        /// <summary>
        /// 玩家总伤害
        /// </summary>
        public long TotalPlayerDamage { get; private set; }

        /// <summary>
        /// Damage the player side has dealt to the battle field's DamageUnit in the current round;
        /// ClearCount resets it.
        /// </summary>
        public long TotalUnitDamage { get; private set; }

        /// <summary>
        /// The same damage summed across rounds. Only OnAwake zeroes it and ClearCount leaves it
        /// alone, so in multi-team battles it keeps growing across InitData calls.
        /// </summary>
        public long SumUnitDamage { get; private set; }
        /// <summary>
        /// 最大伤害
        /// </summary>
        public long MaxDamage { get; private set; }
        /// <summary>
        /// 最大承受
        /// </summary>
        public long MaxSuffer { get; private set; }
        /// <summary>
        /// 最大治疗
        /// </summary>
        public long MaxCure { get; private set; }

        /// <summary>
        /// 玩家队伍里的Unit
        /// </summary>
        public List<long> PlayerUnitList { get; private set; }
        /// <summary>
        /// 敌方队伍里的Unit
        /// </summary>
        public List<long> EnemyUnitList { get; private set; }

        /// <summary>
        /// 多队携带上阵时的每波总伤
        /// </summary>
        public List<long> MultiRoundDamage { get; private set; }

        /// <summary>
        /// 记录数据库
        /// </summary>
        public DData RecordDb { get; private set; }

        /// <summary>
        /// 展示的等级
        /// </summary>
        private Dictionary<int, int> m_ShowLvDict;
        /// <summary>
        /// 玩家的DamageInfo
        /// </summary>
        private Dictionary<long, DamageInfo> m_PlayerDamageInfos;
        /// <summary>
        /// 敌方的DamageInfo
        /// </summary>
        private Dictionary<long, DamageInfo> m_EnemyDamageInfos;
        /// <summary>
        /// 怪的出现次数
        /// </summary>
        private Dictionary<int, int> m_MonsterNum;
        /// <summary>
        /// 怪的等级
        /// </summary>
        private Dictionary<int, int> m_MonsterLv;

        protected override void OnAwake()
        {
            // The parent must be the battle field; nearly every method here reads its BattleType.
            BattleField = this.GetParent<BaseBattleField>();

            m_ShowLvDict = Pools.GetDict<int, int>();

            m_PlayerDamageInfos = new Dictionary<long, DamageInfo>();
            m_EnemyDamageInfos = new Dictionary<long, DamageInfo>();
            m_MonsterNum = new Dictionary<int, int>();
            m_MonsterLv = new Dictionary<int, int>();

            PlayerUnitList = new List<long>();
            EnemyUnitList = new List<long>();

            SumUnitDamage = 0;
            m_SelectionDamageStats.Clear();

            // DamageCount is subscribed before the Explore return because Explore still sums
            // per-source damage through this callback.
            BattleMsgExtend.Subscribe<long, long, int, int>(this, "DamageCount", OnDamageCount, true);

            // 探险禁用数值展示
            if (BattleField.BattleType == BattleType.Explore)
            {
                // In Explore battles there is no death or monster tracking.
                return;
            }

            BattleMsgExtend.Subscribe<long, bool>(this, "UnitAliveState", OnUnitAliveState, true);
            BattleMsgExtend.Subscribe<int, int>(this, "MonsterAppear", OnMonsterAppear, true);

        }

        protected override void OnDisposed()
        {
            base.OnDisposed();

            BattleField = null;

            m_ShowLvDict = null;

            m_PlayerDamageInfos = null;
            m_EnemyDamageInfos = null;
            m_MonsterNum = null;
            m_MonsterLv = null;

            MultiRoundDamage = null;

            m_SelectionDamageStats.Clear();
        }

        /// <summary>
        /// Resets the per-round counters and unit registries. SumUnitDamage, m_ShowLvDict and
        /// MultiRoundDamage are not touched, so they carry over between rounds.
        /// </summary>
        private void ClearCount()
        {
            TotalPlayerDamage = 0;
            TotalUnitDamage = 0;
            MaxDamage = 0;
            MaxSuffer = 0;
            MaxCure = 0;

            m_PlayerDamageInfos.Clear();
            m_EnemyDamageInfos.Clear();
            m_MonsterNum.Clear();
            m_MonsterLv.Clear();

            PlayerUnitList.Clear();
            EnemyUnitList.Clear();
        }


        public void InitData()
        {
            // The Explore stats are reset in every battle type, before the Explore early return.
            m_SelectionDamageStats.Clear();

            // 探险禁用数值展示
            if (BattleField.BattleType == BattleType.Explore)
            {
                return;
            }
            ClearCount();

            // Walks BattleTeams in order and skips ids with no entry in BattleTeamDict. Passing
            // isInit true skips the removal pass, since ClearCount has just emptied everything.
            for (int i = 0; i < BattleField.BattleTeams.Count; i++)
            {
                if (BattleField.BattleTeamDict.TryGetValue(BattleField.BattleTeams[i], out TeamData teamData))
                {
                    RefreshTeam(teamData, true);
                }
            }
        }

        /// <summary>
        /// 刷新对战队伍统计数据
        /// </summary>
        /// <param name="team"></param>
        /// <param name="isInit">是否是战斗初始化，对战开始进入页面的时候是true</param>
        public void RefreshTeam(TeamData team, bool isInit = false) // 这里的刷新有多种，战斗初始化，战斗中
        {
            if (BattleField.BattleType == BattleType.Explore)
            {
                return;
            }

            BattleCamp camp = team.BattleCamp;
            if (camp == BattleCamp.Other)
            {
                // Units in the Other camp are never counted.
                return;
            }
            bool isEnemy = camp == BattleCamp.Enemy;
            var unitList = isEnemy ? EnemyUnitList : PlayerUnitList;
            var dict = isEnemy ? m_EnemyDamageInfos : m_PlayerDamageInfos;
            if (!isInit)
            {
                int campNo = team.CampNo;

                // Iterates backward so RemoveAt does not shift entries not yet visited. Every
                // registered unit on this side is dropped before re-adding, except in
                // multiple-team battles, where only entries with this team's CampNo go and earlier
                // waves are kept.
                for (int i = unitList.Count - 1; i >= 0; i--)
                {
                    long unitId = unitList[i];
                    if (dict.TryGetValue(unitId, out DamageInfo damageInfo))
                    {
                        if (BattleField.IsMultiple && damageInfo.CampNo != campNo)
                        {
                            continue;
                        }
                        dict.Remove(unitId);
                        unitList.RemoveAt(i);
                    }
                }
            }
            // Null units and reinforcement slots are skipped. AddUnit appends each remaining unit
            // at the bottom rank.
            List<long> ids = team.GetAllUnit();

            for (int i = 0; i < ids.Count; i++)
            {
                var unitData = team.GetUnit(ids[i]);
                if (unitData != null && !unitData.IsReinforcementsSlot)
                {
                    AddUnit(unitData);
                }
            }
        }

        /// <summary>
        /// 保存展示的等级，用于展示BOSS等级
        /// </summary>
        /// <param name="unitId"></param>
        /// <param name="showLv"></param>
        public void SaveShowLv(int unitId, int showLv)
        {
            // Overwrites any earlier value. OnMonsterAppear prefers this level over the message's
            // level for monsters first seen after the call.
            m_ShowLvDict[unitId] = showLv;
        }

        // 战斗中的回调
        private void OnDamageCount(long id, long fromId, int value, int type)
        {
            // Zero or negative values change nothing in any mode.
            if (value <= 0)
            {
                return;
            }

            // 探险禁用数值展示
            if (BattleField.BattleType == BattleType.Explore)
            {
                // Only type 0 from a positive source id is summed here.
                if (type == 0 && fromId > 0)
                {
                    m_SelectionDamageStats.TryGetValue(fromId, out long currentDamage);
                    m_SelectionDamageStats[fromId] = currentDamage + value;
                }
                return;
            }
            RefreshDamageInfos(type, id, fromId, value);
        }

        private void OnUnitAliveState(long id, bool isAlive)
        {
            // The player dictionary is checked first; an id registered on neither side is ignored.
            if (m_PlayerDamageInfos.ContainsKey(id))
            {
                m_PlayerDamageInfos[id].IsDie = !isAlive;
            }
            else if (m_EnemyDamageInfos.ContainsKey(id))
            {
                m_EnemyDamageInfos[id].IsDie = !isAlive;
            }
        }

        private void RefreshDamageInfos(int type, long id, long fromId, long value)
        {
            // The side is picked from the source. Any source that is not a registered player unit
            // goes to the enemy side, and is dropped by the lookup below if it is not registered
            // there either.
            bool isPlayer = m_PlayerDamageInfos.ContainsKey(fromId);
            Dictionary<long, DamageInfo> dict;
            List<long> unitList;
            if (isPlayer)
            {
                dict = m_PlayerDamageInfos;
                unitList = PlayerUnitList;
                // Unit damage counts only type 0 from a player source whose target is the field's
                // DamageUnit.
                if (BattleField.DamageUnit == id && type == 0)
                {
                    SumUnitDamage += value;
                    TotalUnitDamage += value;
                    if (GlobalConstant.PrintBattleLog)
                    {
                        BattleField.BattleInfo.AddLog($"+{value}    {TotalUnitDamage}", 0);
                    }
                }
            }
            else
            {
                dict = m_EnemyDamageInfos;
                unitList = EnemyUnitList;
            }

            if (!dict.TryGetValue(fromId, out DamageInfo currentInfo))
            {
                return;
            }
            currentInfo.AddValue(type, value);
            long currentValue = currentInfo.GetValue(type);
            // The maxima span both sides. Type 1 is suffered, 2 is cure and any other type is
            // damage, matching DamageInfo.
            switch (type)
            {
                case 1: // 承受
                    if (MaxSuffer < currentValue)
                    {
                        MaxSuffer = currentValue;
                    }
                    break;
                case 2: // 治疗
                    if (MaxCure < currentValue)
                    {
                        MaxCure = currentValue;
                    }
                    break;
                default:
                    if (MaxDamage < currentValue)
                    {
                        MaxDamage = currentValue;
                    }

                    // TotalPlayerDamage takes only damage-type values, and only from player
                    // sources.
                    if (isPlayer)
                    {
                        TotalPlayerDamage += value;
                    }
                    break;
            }
            // A smaller rank is better. Each other unit ranked above the source whose value is now
            // lower moves down one, and the source moves up by that count. Example: A is rank 1 at
            // 100, B rank 2 at 50, C rank 3 at 0. C gains 120, so A and B move to ranks 2 and 3,
            // and C becomes 3-2=1. An equal value does not overtake.
            int rankOrder = 0;
            for (int i = 0, iLen = unitList.Count; i < iLen; i++)
            {
                long id2 = unitList[i];
                if (id2 == fromId)
                {
                    continue;
                }
                // Every id in the side's list is expected to have an entry in the matching
                // dictionary.
                DamageInfo info = dict[id2];
                if (info.GetRank(type) < currentInfo.GetRank(type) && info.GetValue(type) < currentValue)
                {
                    info.SetRank(type, info.GetRank(type) + 1);
                    dict[id2] = info;
                    rankOrder++;
                }
            }
            currentInfo.SetRank(type, currentInfo.GetRank(type) - rankOrder);
            dict[fromId] = currentInfo;
        }

        private void OnMonsterAppear(int unitId, int level)
        {
            // 怪可以重复出现
            if (m_MonsterNum.ContainsKey(unitId))
            {
                m_MonsterNum[unitId]++;
                return;
            }

            var config = UnitConfigCategory.Instance.Get(unitId);
            if (config == null || config.UnitType == UnitType.Castle)
            {
                return;
            }
            if (config.Other.QueryBoolean("NoRecordDamage"))
            {
                return;
            }
            if (config.IsSummon)
            {
                return;
            }

            // Keyed by config unit id, so every instance of the same monster shares one DamageInfo
            // and one EnemyUnitList entry.
            m_MonsterNum[unitId] = 1;
            EnemyUnitList.Add(unitId);

            if (!m_MonsterLv.ContainsKey(unitId))
            {
                // A level saved through SaveShowLv takes precedence over the level carried by the
                // message.
                if (m_ShowLvDict.ContainsKey(unitId))
                {
                    m_MonsterLv[unitId] = m_ShowLvDict[unitId];
                }
                else
                {
                    m_MonsterLv[unitId] = level;
                }
            }

            // The new monster starts at the bottom rank among enemies.
            m_EnemyDamageInfos.Add(unitId, new DamageInfo(unitId, m_EnemyDamageInfos.Count + 1, m_MonsterLv[unitId],
                config.Quality, config.Model));
        }

        /// <summary>
        /// 加载时需要
        /// 为DamageManager增加Unit
        /// </summary>
        /// <param name="unitData"></param>
        public void AddUnit(UnitData unitData)
        {
            if (unitData is null)
            {
                return;
            }
            // 探险禁用数值展示
            if (BattleField.BattleType == BattleType.Explore)
            {
                return;
            }
            BattleCamp camp = unitData.BattleCamp;
            if (camp == BattleCamp.Other)
            {
                return;
            }

            bool isEnemy = camp == BattleCamp.Enemy;
            List<long> unitList = isEnemy ? EnemyUnitList : PlayerUnitList;
            Dictionary<long, DamageInfo> dict = isEnemy ? m_EnemyDamageInfos : m_PlayerDamageInfos;

            long unitId = unitData.Id;
            // Units flagged IsSingle are not registered.
            if (!unitData.IsSingle)
            {
                unitList.Add(unitId);
                int configId = unitData.UnitId;
                // In multiple-team battles the team's CampNo is packed into the stored id, so
                // DamageInfo.CampNo can tell waves apart. A unit without a team uses camp 0, which
                // leaves the id unchanged.
                if (BattleField.IsMultiple)
                {
                    int multipleId = unitData.TeamData?.CampNo ?? 0;
                    configId = DamageInfo.GetCombineId(multipleId, unitData.UnitId);
                }
                DamageInfo damageInfo = new DamageInfo(configId, dict.Count + 1, unitData.Level, unitData.Quality, unitData.Model);
                // The dictionary key is the runtime unit id, while the DamageInfo carries the
                // config id or combined id.
                dict[unitId] = damageInfo;
            }
        }


        #region 数据模型

        public long GetSelectionDamage(long id, BattleCamp camp)
        {
            if (BattleField.BattleType == BattleType.Explore)
            {
                m_SelectionDamageStats.TryGetValue(id, out long dmg);
                return dmg;
            }

            // Returns 0 when the unit is not registered.
            return GetDamageInfo(id, camp)?.Damage ?? 0;
        }

        public DamageInfo GetDamageInfo(long id, BattleCamp camp)
        {
            // Player looks only in the player dictionary. Any other camp, Other included, looks in
            // the enemy dictionary.
            if (camp == BattleCamp.Player)
            {
                if (m_PlayerDamageInfos.ContainsKey(id))
                {
                    return m_PlayerDamageInfos[id];
                }
            }
            else if (m_EnemyDamageInfos.ContainsKey(id))
            {
                return m_EnemyDamageInfos[id];
            }

            return null;
        }

        public DamageInfo GetPlayerDamageInfo(long id)
        {
            if (!m_PlayerDamageInfos.ContainsKey(id))
            {
                return null;
            }

            return m_PlayerDamageInfos[id];
        }

        public DamageInfo GetEnemyDamageInfo(long id)
        {
            if (!m_EnemyDamageInfos.ContainsKey(id))
            {
                return null;
            }

            return m_EnemyDamageInfos[id];
        }

        public List<DamageInfo> GetDamageInfos(bool isEnemy)
        {
            if (isEnemy)
            {
                // Uses the recorded lists once Export or Import has set RecordDb. Otherwise it
                // builds new lists over the live DamageInfo objects.
                return RecordDb?.QueryList<DamageInfo>("enemy") ?? m_EnemyDamageInfos.Values.ToList();
            }
            return RecordDb?.QueryList<DamageInfo>("self") ?? m_PlayerDamageInfos.Values.ToList();
        }
        /// <summary>
        /// 怪的等级
        /// </summary>
        /// <param name="unitId"></param>
        /// <returns></returns>
        public int GetMonsterLv(int unitId)
        {
            if (!m_MonsterLv.ContainsKey(unitId))
            {
                return 0;
            }
            return m_MonsterLv[unitId];
        }

        public int GetMonsterNum(int unitId)
        {
            if (m_MonsterNum.ContainsKey(unitId))
            {
                return m_MonsterNum[unitId];
            }

            return 0;
        }
        /// <summary>
        /// 单位列表，伤害统计使用
        /// </summary>
        /// <param name="isEnemy"></param>
        /// <returns></returns>
        public List<long> GetUnitList(bool isEnemy)
        {
            // Returns the live list rather than a copy, so a caller's changes alter the
            // registration itself.
            return isEnemy ? EnemyUnitList : PlayerUnitList;
        }

        /// <summary>
        /// 数据量为整场战斗的一方单位列表，性能ok；
        /// </summary>
        /// <param name="type"></param>
        /// <param name="isEnemy"></param>
        /// <returns></returns>
        public long GetMaxValue(int type, bool isEnemy)
        {
            Dictionary<long, DamageInfo> dict;
            List<long> unitList;
            if (!isEnemy)
            {
                dict = m_PlayerDamageInfos;
                unitList = PlayerUnitList;
            }
            else
            {
                dict = m_EnemyDamageInfos;
                unitList = EnemyUnitList;
            }

            if (unitList == null)
            {
                return 0;
            }

            // Starting at 0 means an empty side or all-zero values return 0.
            long maxValue = 0;
            for (int i = 0; i < unitList.Count; i++)
            {
                long value = dict[unitList[i]].GetValue(type);
                if (maxValue < value)
                {
                    maxValue = value;
                }
            }

            return maxValue;
        }
        /// <summary>
        /// 数据量为整场战斗的一方单位列表，性能ok；
        /// </summary>
        /// <param name="type"></param>
        /// <param name="isEnemy"></param>
        /// <returns></returns>
        public long GetTotalValue(int type, bool isEnemy)
        {
            Dictionary<long, DamageInfo> dict;
            List<long> unitList;
            if (!isEnemy)
            {
                dict = m_PlayerDamageInfos;
                unitList = PlayerUnitList;
            }
            else
            {
                dict = m_EnemyDamageInfos;
                unitList = EnemyUnitList;
            }

            if (unitList == null)
            {
                return 0;
            }

            long totalValue = 0;
            for (int i = 0; i < unitList.Count; i++)
            {
                long value = dict[unitList[i]].GetValue(type);
                totalValue += value;
            }

            return totalValue;
        }
        /// <summary>
        /// 多队伍累计伤害的玩法返回各队伍的总和，否则返回本次伤害
        /// </summary>
        /// <returns></returns>
        public long GetTotalUnitDamage()
        {
            if (BattleField.IsMultiTeamDamage)
            {
                return SumUnitDamage;
            }

            return TotalUnitDamage;
        }

        public void RecordMultiTeamData(DData data)
        {
            if (BattleField.IsMultiTeamDamage)
            {
                // Each call appends the current round's TotalUnitDamage, so it belongs once per
                // round, after that round's damage is final. The keys match those used by Export
                // and ReadMultiTeamData.
                MultiRoundDamage ??= new List<long>();
                MultiRoundDamage.Add(TotalUnitDamage);
                data.SetLong("sumUnitDamage", SumUnitDamage);
                data.Set("roundUnitDamage", MultiRoundDamage);
            }
        }

        public void ReadMultiTeamData(DData data)
        {
            if (BattleField.IsMultiTeamDamage)
            {
                // Restores the running sum and the per-round list written by RecordMultiTeamData.
                SumUnitDamage = data.QueryLong("sumUnitDamage");
                MultiRoundDamage = data.QueryLongList("roundUnitDamage");
            }
        }


        public DData Export()
        {
            // The record is built only once; later calls return the same record even if counts
            // have changed since.
            if (RecordDb == null)
            {
                RecordDb = new DData();
                RecordDb.Set("self", m_PlayerDamageInfos.Values.ToList());
                RecordDb.Set("enemy", m_EnemyDamageInfos.Values.ToList());
                if (BattleField != null)
                    RecordDb.SetBoolean("iswin", BattleField.State == BattleState.WinOver);

                // Zero totals and a null round list are left out of the record.
                if (TotalUnitDamage > 0)
                    RecordDb.SetLong("unitDamage", TotalUnitDamage);
                if (SumUnitDamage > 0)
                    RecordDb.SetLong("sumUnitDamage", SumUnitDamage);
                if (MultiRoundDamage != null)
                    RecordDb.Set("roundUnitDamage", MultiRoundDamage);
            }

            return RecordDb;
        }

        public void Import(DData data)
        {
            // Only the record and the totals are restored. The live dictionaries, ranks and maxima
            // stay as they are, and GetDamageInfos reads the imported lists from now on.
            this.RecordDb = data;
            this.TotalUnitDamage = data.QueryLong("unitDamage");
            this.SumUnitDamage = data.QueryLong("sumUnitDamage");
            this.MultiRoundDamage = data.QueryLongList("roundUnitDamage");

            // TotalPlayerDamage is rebuilt by summing Damage over the "self" list.
            this.TotalPlayerDamage = 0;

            List<DamageInfo> players = data.QueryList<DamageInfo>("self");
            if (players != null)
            {
                for (int i = 0; i < players.Count; i++)
                {
                    this.TotalPlayerDamage += players[i].Damage;
                }
            }
        }
        #endregion

        // 探险模式下的战斗总伤害
        private readonly Dictionary<long, long> m_SelectionDamageStats = new Dictionary<long, long>();
    }
}
