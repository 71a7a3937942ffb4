/*
 * Holds one battle team's roster and answers questions about it: which unit sits in which slot,
 * how many units of each race, job, quality and trait it has, which guards share a floor or
 * column, and which units are still alive on the battlefield. Create<K> builds an instance and
 * runs Awake, which rents the lookup collections from Pools. RefreshTeam then reads the "team"
 * SlotInfos from Data, creates a BattleUnitData for each entry and registers it through BindUnit,
 * which keeps the index maps and counters in step. Battle-time queries turn stored IDs into
 * SubUnit objects through BattleField, so they reflect live state such as death and revival. The
 * static helpers build throwaway teams for power checks and turn a copied team record into a
 * randomised robot opponent, while Reset and OnDisposed clear or return the pooled state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using ETModel;
using UnityEngine;

namespace ETHotfix
{
    /// <summary>
    /// 队伍类型
    /// </summary>
    [HideInHierarchy]
    public class TeamData : BattleComponent
    {        
        /// <summary>
        /// Key under which RefreshBehindData and GetBehindUnits keep a list of unit IDs inside
        /// OtherData; Reset clears OtherData, so the list does not survive a reset.
        /// </summary>
        private const string BehindKey = "BehindUnits";
        /// <summary>
        /// Upper bound for a randomised engram forge star: RandomEngramForgeLevel draws stars from
        /// 1 up to this value, and only a roll equal to it lets a Gold-or-better item receive
        /// awakening levels.
        /// </summary>
        private const int EngramForgeMaxStar = 5;
        /// <summary>
        /// Upper bound for randomised awakening; when it is allowed, awake is drawn from 0 up to
        /// this value, so star plus awake can reach 10, which is exactly the skill level cap for
        /// Gold-or-better items.
        /// </summary>
        private const int EngramForgeMaxAwake = 5;

        /// <summary>
        /// 普通队伍，不意味着该队伍在普通关卡内
        /// </summary>
        public const int TYPE_COMMON = 0;
        /// <summary>
        /// 制霸对战防守队伍
        /// </summary>
        public const int TYPE_DOMAIN = 1;
        /// <summary>
        /// 制霸远征队伍
        /// </summary>
        public const int TYPE_COMBAT = 2;
        /// <summary>
        /// 基地组建队
        /// </summary>
        public const int TYPE_HOMEGUARD = 3;

        #region variables
        /// <summary>
        /// 战斗力加成百分比值
        /// </summary>
        public Fix64 UnitWeakPercent = Fix64.one;
        /// <summary>单位的IID与索引（固定大小）</summary>
        protected Dictionary<long, int> m_IID2Slot;
        /// <summary>单位的索引与IID </summary>
        protected Dictionary<int, long> m_Slot2IID;
        /// <summary>单位ID与IID</summary>
        protected Dictionary<int, long> m_ID2Unit;
        /// <summary>天赋ID与IID</summary>
        protected Dictionary<int, long> IID2Appoint;
        /// <summary> 增援位与增援功能卡监视器 </summary>
        protected Dictionary<int, HashSet<int>> Slot2ReinforcementsSet;
        /// <summary>队伍的所有IId</summary>
        protected List<long> m_UnitIIDs;
        /// <summary>种族统计</summary>
        protected Dictionary<int, int> m_RaceDict;
        /// <summary>职业统计</summary>
        protected Dictionary<int, int> m_JobDict;
        /// <summary>英雄品质 </summary>
        protected Dictionary<int, int> m_QualityHeroDict;
        /// <summary>英雄特性</summary>
        protected Dictionary<int, int> m_AttrHeroDict;
        /// <summary>楼层统计</summary>
        protected Dictionary<int, List<long>> m_FloorDict;
        /// <summary>列数统计</summary>
        protected Dictionary<int, List<long>> m_ColumnDict;
        /// <summary>单位数据</summary>
        protected Dictionary<long, UnitData> m_Units;
        /// <summary>
        /// Shape config ID. The value 0 means unset and is turned into 100 by InitShape and
        /// RefreshShape, and 100 means the castle unit's own model is used instead of a
        /// ShapesConfig entry.
        /// </summary>
        protected int m_Shape;
        protected int m_TeamNo;

        /// <summary>
        /// Team-wide attribute groups; Initialize creates them with OnGroupChange as the change
        /// callback and binds them to BattleData, so group changes reach OnGroupChgAction.
        /// </summary>
        public AttrGroups Groups;
        public BattleData BattleData;
        /// <summary>
        /// Listener for team attribute changes; Reset sets it to null, so subscribers must register
        /// again after a reset.
        /// </summary>
        public Action<string, PropertyValue> OnGroupChgAction;

        public virtual long MaxHp
        {
            get
            {
                long maxHp = 0;
                for (int i = 0, len = CastleTargets.Count; i < len; i++)
                {
                    UnitData unitData = GetUnit(CastleTargets[i]);
                    if (unitData != null)
                    {
                        maxHp += unitData.Hp;
                    }
                }
                return 0;
            }
        }
        /// <summary>
        /// True only when the slot is in the "slots" list of the team record; a missing list gives
        /// false through the null-conditional chain instead of throwing.
        /// </summary>
        public virtual bool IsSlotUnlock(int slot)
        {
            var slots = GetSlots();
            return slots?.Contains(slot) ?? false;
        }

        /// <summary>
        /// Counts unlocked slots whose UnitSlotConfig has a hero unit type, whether or not a unit
        /// occupies them.
        /// </summary>
        public virtual int GetHeroSlotCount()
        {
            var count = 0;
            var slots = GetSlots();
            if(slots != null)
            {
                foreach(var slot in slots)
                {
                    var unitSlotConfig = UnitSlotConfigCategory.Instance.Get(slot);
                    if (unitSlotConfig.UnitType.IsHero())
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// A base team has no bench: null here makes every bench-aware count below add nothing, and
        /// InBench is always false. Subclasses override both to include reserve units.
        /// </summary>
        public virtual IEnumerable<int> GetBenchList()
        {
            return null;
        }
        
        public virtual bool InBench(int unitId)
        {
            return false;
        }
        
        /// <summary>
        /// Checks placed units first through m_ID2Unit and consults InBench only when bench is
        /// true, so IsInTeam(id, false) ignores reserve units.
        /// </summary>
        public bool IsInTeam(int unitId, bool bench = true)
        {
            if (HasUnitId(unitId))
            {
                return true;
            }
            return bench && InBench(unitId);
        }

        /// <summary>
        /// Starts from the placed-unit count kept by BindUnit and, when bench is true, adds one for
        /// each bench unit whose config race matches. Example: two placed units of race 3 and one
        /// bench unit of race 3 give 2 without the bench and 3 with it. Bench IDs that have no
        /// config are skipped.
        /// </summary>
        public int GetRaceNum(int race, bool bench = false)
        {
            var num = m_RaceDict.GetValue(race);
            if (bench)
            {
                var ids = GetBenchList();
                if (ids != null)
                {
                    foreach (var id in ids)
                    {
                        var unitCfg = UnitConfigCategory.Instance.Get(id);
                        if (unitCfg != null && (int)unitCfg.UnitRace == race)
                        {
                            num++;
                        }
                    }
                }
            }
            return num;
        }

        /// <summary>
        /// Returns a detached copy, so callers can change the counts, for example to simulate
        /// adding a unit, without touching the counts that BindUnit maintains.
        /// </summary>
        public Dictionary<int, int> CopyRaceNum()
        {
            var dict = new Dictionary<int, int>();
            foreach (var kv in m_RaceDict)
            {
                dict[kv.Key] = kv.Value;
            } 
            return dict;
        }

        /// <summary>
        /// Largest count among races 1 to 6, with the count of race 31 added on top. Example: {1:3,
        /// 2:4, 31:1} gives 4 + 1 = 5. Race keys outside 1..6, other than 31, are ignored.
        /// </summary>
        public int GetMaxRaceNum()
        {
            int maxRaceNum = 0;
            int demonSpiritNum = 0;
            foreach (var kv in m_RaceDict)
            {
                if (kv.Value > maxRaceNum && kv.Key > 0 && kv.Key < 7) //忽略六灵力场
                {
                    maxRaceNum = kv.Value;
                }
                else if (kv.Key == 31) // 恶灵
                {
                    demonSpiritNum = kv.Value;
                }
            }
            return maxRaceNum + demonSpiritNum;
        }

        /// <summary>
        /// Same pattern as GetRaceNum, keyed by the integer value of the UnitJob enum.
        /// </summary>
        public int GetJobNum(UnitJob unitJob, bool bench = false)
        {
            var jobValue = (int)unitJob;
            var num = m_JobDict.GetValue(jobValue);
            if (bench)
            {
                var ids = GetBenchList();
                if (ids != null)
                {
                    foreach (var id in ids)
                    {
                        var unitCfg = UnitConfigCategory.Instance.Get(id);
                        if (unitCfg != null && (int)unitCfg.UnitJob == jobValue)
                        {
                            num++;
                        }
                    }
                }              
            }
            return num;
        }

        public Dictionary<int, int> CopyJobNum()
        {
            var dict = new Dictionary<int, int>();
            foreach (var kv in m_JobDict)
            {
                dict[kv.Key] = kv.Value;
            } 
            return dict;
        }

        /// <summary>
        /// The placed part counts heroes only, because BindUnit fills m_QualityHeroDict just for
        /// hero units; bench units are matched on config Quality without a hero check.
        /// </summary>
        public int GetQualityNum(int quality, bool bench = false)
        {
            var num = m_QualityHeroDict.GetValue(quality);
            if (bench)
            {
                var ids = GetBenchList();
                if (ids != null)
                {
                    foreach (var id in ids)
                    {
                        var unitCfg = UnitConfigCategory.Instance.Get(id);
                        if (unitCfg != null && unitCfg.Quality == quality)
                        {
                            num++;
                        }
                    }
                }              
            }
            return num;
        }

        /// <summary>
        /// Hero-only trait count, following the same bench rule as GetQualityNum and matching on
        /// the config UnitAttr.
        /// </summary>
        public int GetAttrNum(int attr, bool bench = false)
        {
            var num = m_AttrHeroDict.GetValue(attr);
            if (bench)
            {
                var ids = GetBenchList();
                if (ids != null)
                {
                    foreach (var id in ids)
                    {
                        var unitCfg = UnitConfigCategory.Instance.Get(id);
                        if (unitCfg != null && (int)unitCfg.UnitAttr == attr)
                        {
                            num++;
                        }
                    }
                }              
            }
            return num;
        }

        /// <summary>
        /// Called when a shape is loaded. A value of 0 becomes 100 and returns early without
        /// touching CastleModel, which is left for BindUnitType to fill from the castle; any other
        /// value copies the model of its ShapesConfig.
        /// </summary>
        protected void InitShape()
        {
            if (m_Shape == 0)
            {
                m_Shape = 100;
                return;
            }
            var shapeCfg = ShapesConfigCategory.Instance.Get(m_Shape);
            CastleModel = shapeCfg.Model;
        }
        
        /// <summary>
        /// Resolves CastleModel from the current shape and then asks Castle and Army to reload
        /// their models, so it has effect only after those units are bound. Shape 100 takes the
        /// castle's own configured model, or an empty string when there is no castle; other values
        /// read ShapesConfig.
        /// </summary>
        public virtual void RefreshShape()
        {
            if (m_Shape == 0)
            {
                m_Shape = 100;
            }

            if (m_Shape == 100)
            {
                if (Castle != null)
                {
                    Castle.RefreshConfigModel();
                    CastleModel = Castle.Model;
                }
                else
                {
                    CastleModel = string.Empty;
                }
            }
            else
            {
                var config = ShapesConfigCategory.Instance.Get(m_Shape);
                CastleModel = config.Model;
            }
            Castle?.RefreshModel();
            Army?.RefreshModel();
        }

        /// <summary>
        /// The base version leaves the list unchanged; overrides fill it with the shapes available
        /// to the team.
        /// </summary>
        public virtual void GetShapes(List<ShapeEns> list) { }

        #endregion

        #region Data

        /// <summary>
        /// The progression lookups in this region are neutral defaults for teams without such data:
        /// 0 for levels and charge, -1 for holy item values, and null for thrones and equipment.
        /// Subclasses backed by real data override them.
        /// </summary>
        public virtual int GetStartDiskLevel(int id)
        {
            return 0;
        }
        
        public virtual int GetZodiacLevel(int id)
        {
            return 0;
        }
        
        public virtual Fix64 GetChargeValue()
        {
            return Fix64.zero;
        }
        
        public virtual Fix64 GetChargeValue2()
        {
            return Fix64.zero;
        }

        public virtual int GetHolyItemLevel(int unitId)
        {
            return -1;
        }

        public virtual (bool state, int level) GetHolyItemInfo(int unitId)
        {
            return (false, -1);
        }

        public virtual int GetHolyCoreLevel(int unitId)
        {
            return -1;
        }

        public virtual int GetHolyVaultSkill(int unitId)
        {
            return -1;
        }

        public virtual ThroneEns GetThroneLevel(long unitId)
        {
            return null;   
        }

        public virtual int GetThroneInjectMat(int throneId)
        {
            return 0;
        }

        public virtual ThroneEns GetInjectThrone(int throneId)
        {
            return null;
        }

        public virtual int GetDroneLevel(int id)
        {
            return 0;
        }

        public virtual int GetDroneStarLevel(int id)
        {
            return 0;
        }

        public virtual HeroEquipEns GetResonanceEquip(long unitIID, EquipType equipType)
        {
            return null;
        }

        /// <summary>
        /// Empty hook; subclasses can recompute a unit's base attributes here.
        /// </summary>
        public virtual void RefreshBattleUnitBaseAttr(UnitData unitData)
        {
        }

        /// <summary>
        /// Compares the IID-to-slot maps, so two teams count as the same only when the same IIDs
        /// sit in the same slots.
        /// </summary>
        public bool IsSameMembers(TeamData target)
        {
            return CollectionHelper.IsSame(m_IID2Slot, target.m_IID2Slot);
        }

        #endregion        

        #region 业务，此处业务尽量少 只放通用

        public SubUnit SubCastle
        {
            get
            {
                // Battle-side unit of the castle, or null when no castle is bound.
                return Castle?.SubUnit;
            }
        }

        public int GuardHp
        {
            get
            {
                // Returns 0 once the team or its battlefield is disposed. Otherwise it sums
                // current Hp over castle targets that exist on the battlefield and are not armor,
                // so armor units are left out.
                if (IsDisposed || BattleField.IsDisposed)
                {
                    return 0;
                }
                var totalHp = 0;
                var guards = CastleTargets;
                if (guards != null)
                {
                    for (int i = 0, len = guards.Count; i < len; i++)
                    {
                        var unitId = guards[i];
                        var subUnit = BattleField.GetUnit(unitId, false);
                        if (subUnit != null && !subUnit.IsArmor)
                        {
                            totalHp += subUnit.Hp;
                        }
                    }
                }
                return totalHp;
            }
        }

        /// <summary>
        /// Returns (current, maximum) Hp over the non-armor castle targets plus the leader.
        /// Example: guards at 300/500 and 0/400 with a leader at 200/200 give (500, 1100). Both
        /// values are 0 after disposal.
        /// </summary>
        public (long, long) GetHp()
        {
            long hp = 0;
            long maxHp = 0;
            if (IsDisposed || BattleField.IsDisposed)
            {
                return (hp, maxHp);
            }
            var guards = CastleTargets;
            if (guards != null)
            {
                for (int i = 0; i < guards.Count; i++)
                {
                    long guardId = guards[i];
                    var subUnit = BattleField.GetUnit(guardId, false);
                    if (subUnit != null && !subUnit.IsArmor)
                    {
                        hp += subUnit.Hp;
                        maxHp += subUnit.MaxHp;
                    }
                }
            }
            if (Leader != null)
            {
                var subUnit = Leader.SubUnit;
                if (subUnit != null)
                {
                    hp += subUnit.Hp;
                    maxHp += subUnit.MaxHp;
                }
            }
            return (hp, maxHp);
        }

        /// <summary>
        /// Sums the Hp of units filed under the floor in m_FloorDict, which holds only guards (see
        /// SetFloor); an unknown floor gives 0.
        /// </summary>
        public int FloorHp(int floor)
        {
            var totalHp = 0;
            if (m_FloorDict.TryGetValue(floor, out List<long> units))
            {
                for (int i = 0, len = units.Count; i < len; i++)
                {
                    var unitId = units[i];
                    var subUnit = BattleField.GetUnit(unitId);
                    if (subUnit != null)
                    {
                        totalHp += subUnit.Hp;
                    }
                }
            }
            return totalHp;
        }
        
        /// <summary>
        /// The team has lost only when neither a castle target nor the leader passes
        /// CheckUnitEnable, and the first live unit found stops the scan. A team with no targets
        /// and no leader counts as lost.
        /// </summary>
        public virtual bool IsLose()
        {
            bool isLose = true;
            var guards = CastleTargets;
            for (int i = guards.Count - 1; i >= 0; i--)
            {
                var unitId = guards[i];
                var subUnit = BattleField.GetUnit(unitId);
                if (CheckUnitEnable(subUnit))
                {
                    isLose = false;
                    break;
                }
            }

            if (isLose && Leader != null)
            {
                if (CheckUnitEnable(Leader.SubUnit))
                {                    
                    isLose = false;
                }
            }
            return isLose;
        }

        /// <summary>
        /// A unit still counts when it is not armor, has BattleData, and is either alive or
        /// reviving without the DelayRelive flag; a dead unit waiting on a delayed revival
        /// therefore counts as gone.
        /// </summary>
        private bool CheckUnitEnable(SubUnit unit)
        {
            if (unit != null)
            {
                if (!unit.IsArmor && unit.BattleData != null)
                {
                    if (!unit.IsDie || (unit.InRelive && !unit.BattleData.QueryBoolean("DelayRelive")))
                    {
                        return true;
                    }
                }                  
            }
            return false;
        }

        //不一定是队伍数据，只是要拿到阵营
        public bool CheckCamp(TeamData teamData, bool isEnemy)
        {
            if (teamData == null)
            {
                return false;
            }
            // With isEnemy, this succeeds only if the other team's camp is the one
            // BattleHelper.EnemyCamp pairs with ours. Otherwise it succeeds only for this very
            // instance, not for any team that merely shares the camp.
            if (isEnemy)
            {
                if (BattleHelper.EnemyCamp(BattleCamp) != teamData.BattleCamp)
                {
                    return false;
                }
            }
            else if (teamData != this)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// SideNo is read in hundreds: 100 to 199 is the left side, and because integer division by
        /// 200 gives 1 for 200 to 399, that range is the right side. SideNumber keeps the last two
        /// digits. Example: 203 is a right-side team with number 3.
        /// </summary>
        public bool IsLeftSide => SideNo / 100 == 1;
        public bool IsRightSide => SideNo /200 == 1;

        public int SideNumber => SideNo % 100;
        #region 取对象

        /// <summary>
        /// Maps a config unit ID to the team's UnitData, then asks BattleField for the live unit
        /// with that UnitData's Id; returns null when either step finds nothing.
        /// </summary>
        public SubUnit GetSubUnitByUnitId(int unitId)
        {
            var unitData = GetUnitByUnitId(unitId);
            if (unitData != null)
            {
                return BattleField.GetUnit(unitData.Id);
            }
            return null;
        }
        
        public SubUnit GetSubUnit(long iid)
        {
            var unitData = GetUnit(iid);
            if (unitData != null)
            {
                return BattleField.GetUnit(unitData.Id);
            }
            return null;
        }

        public bool ExistBattleBottom()
        {
            return GetBattleBottom() != null;
        }

        /// <summary>
        /// Returns the unit in slot 304 if it exists on the battlefield and is alive, or is dead
        /// while containDead is true. An empty slot gives null.
        /// </summary>
        public SubUnit GetBattleBottom(bool containDead = false)
        {
            if (BottomIID > 0)
            {
                var subUnit = GetSubUnit(BottomIID);
                if (subUnit != null && (!subUnit.IsDie | containDead))
                {
                    return subUnit;
                }
            }
            return null;
        }

        /// <summary>
        /// Scans leader slots 201 and 202 in order and returns the battlefield IDs of live units,
        /// and of dead ones too when isDie is true. The array is created only on the first match,
        /// so a team without leaders gets null. The caller owns the array and disposes it, as
        /// GetBattleLeadersCount does.
        /// </summary>
        public LongArray GetBattleLeaders(bool isDie = false)
        {
            LongArray leaders = null;
            var maxLen = 2;
            for (int i = 201; i <= 202; i++)
            {
                if (m_Slot2IID.TryGetValue(i, out long iid))
                {
                    var subUnit = GetSubUnit(iid);
                    if (subUnit != null)
                    {
                        if (isDie || !subUnit.IsDie)
                        {
                            if (leaders == null)
                            {
                                leaders = LongArray.Create(maxLen);
                            }
                            leaders.Add(subUnit.Id);
                        }
                    }
                }
            }
            return leaders;
        }

        /// <summary>
        /// Same scheme for guard slots 101 to 106: job 0 takes every guard, and any other value
        /// keeps only guards whose UnitJob matches. Returns null when nothing matches.
        /// </summary>
        public LongArray GetBattleGuards(int job = 0, bool isDie = false)
        {
            LongArray guards = null;
            var maxLen = 6;
            for (int slot = 101; slot <= 106; slot++)
            {
                if (m_Slot2IID.TryGetValue(slot, out long iid))
                {
                    var subUnit = GetSubUnit(iid);
                    if (subUnit != null)
                    {
                        if (isDie || !subUnit.IsDie)
                        {
                            if (job == 0)
                            {
                                if (guards == null)
                                {
                                    guards = LongArray.Create(maxLen);
                                }
                                guards.Add(subUnit.Id);
                            }
                            else if ((int)subUnit.UnitData.UnitJob == job)
                            {
                                if (guards == null)
                                {
                                    guards = LongArray.Create(maxLen);
                                }
                                guards.Add(subUnit.Id);
                            }
                        }
                    }
                }
            }
            return guards;
        }

        /// <summary>
        /// True when the slot-304 unit or any guard in slots 101 to 106 is alive; unlike IsLose, it
        /// ignores the leader and revival state.
        /// </summary>
        public bool ExistBattleCastleTargets()
        {
            if (ExistBattleBottom())
            {
                return true;
            }
            for (int slot = 101; slot <= 106; slot++)
            {
                if (m_Slot2IID.TryGetValue(slot, out long iid))
                {
                    var subUnit = GetSubUnit(iid);
                    if (subUnit != null && !subUnit.IsDie)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool ExistBattleGuards()
        {
            for (int slot = 101; slot <= 106; slot++)
            {
                if (m_Slot2IID.TryGetValue(slot, out long iid))
                {
                    var subUnit = GetSubUnit(iid);
                    if (subUnit != null && !subUnit.IsDie)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool ExistBattleLeaders()
        {
            for (int slot = 201; slot <= 202; slot++)
            {
                if (m_Slot2IID.TryGetValue(slot, out long iid))
                {
                    var subUnit = GetSubUnit(iid);
                    if (subUnit != null && !subUnit.IsDie)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Counts by building the array and disposing it at once; a null array means 0.
        /// </summary>
        public int GetBattleGuardsCount(int job = 0, bool isDie = false)
        {
            var count = 0;
            var array = GetBattleGuards(job, isDie);
            if (array != null)
            {
                count = array.Count;
                array.Dispose();
            }
            return count;
        }

        public int GetBattleLeadersCount(bool isDie = false)
        {
            var count = 0;
            var array = GetBattleLeaders(isDie);
            if (array != null)
            {
                count = array.Count;
                array.Dispose();
            }
            return count;
        }

        /// <summary>
        /// Guards 101 to 106 first, then leaders 201 and 202, in slot order. Unlike
        /// GetBattleLeaders and GetBattleGuards, this always allocates, so an empty team gets an
        /// empty array rather than null, and the caller must still dispose it.
        /// </summary>
        public LongArray GetBattleHeros(bool isDie = false)
        {
            var maxLen = 6 + 2;
            var array = LongArray.Create(maxLen);
            for (int i = 101; i <= 106; i++)
            {
                if (m_Slot2IID.TryGetValue(i, out long iid))
                {
                    var subUnit = GetSubUnit(iid);
                    if (subUnit != null)
                    {
                        if (isDie || !subUnit.IsDie)
                        {
                            array.Add(subUnit.Id);
                        }
                    }
                }
            }
            for (int i = 201; i <= 202; i++)
            {
                if (m_Slot2IID.TryGetValue(i, out long iid))
                {
                    var subUnit = GetSubUnit(iid);
                    if (subUnit != null)
                    {
                        if (isDie || !subUnit.IsDie)
                        {
                            array.Add(subUnit.Id);
                        }
                    }
                }
            }
            return array;
        }

        public int GetBattleHerosCount(bool isDie = false)
        {
            var count = 0;             
            var array = GetBattleHeros(isDie);
            if (array != null)
            {
                count = array.Count;
                array.Dispose();
            }
            return count;
        }

        public LongArray GetBattleCastleTarget(bool isDie = false)
        {
            // Walks CastleTargets, which holds the guard and armor units registered by
            // BindUnitType, and returns their battlefield IDs, or null when CastleTargets is null
            // or nothing qualifies.
            if (CastleTargets == null)
            {
                return null;
            }
            LongArray array = null;
            for (int i = 0, len = CastleTargets.Count; i < len; i++)
            {
                var unitId = CastleTargets[i];
                var subUnit = BattleField.GetUnit(unitId);
                if (subUnit != null)
                {
                    if (isDie || !subUnit.IsDie)
                    {
                        if (array == null)
                        {
                            array = LongArray.Create(len);
                        }
                        array.Add(subUnit.Id);
                    }
                }
            }
            return array;
        }

        /// <summary>
        /// Appends to a caller-supplied array when one is given, so several floors can be gathered
        /// into one array; otherwise it creates an array sized to the floor list. An unknown or
        /// empty floor returns the argument unchanged, which may be null.
        /// </summary>
        public LongArray GetBattleFloorUnits(int floor, bool isDie = false, LongArray array = null)
        {
            if (m_FloorDict.TryGetValue(floor, out var units))
            {
                if (units.Count <= 0)
                {
                    return array;
                }
                if (array == null)
                {
                    var len = units.Count;
                    array = LongArray.Create(len);
                }                
                for (int i = 0, len = units.Count; i < len; i++)
                {
                    var unitId = units[i];
                    var subUnit = BattleField.GetUnit(unitId);
                    if (subUnit != null)
                    {
                        if (isDie || !subUnit.IsDie)
                        {
                            array.Add(subUnit.Id);
                        }
                    }
                }
            }
            return array;
        }

        /// <summary>
        /// Counts the units GetBattleFloorUnits would add, without allocating an array.
        /// </summary>
        public int GetBattleFloorUnitsNum(int floor, bool isDie = false)
        {
            var num = 0;
            if (m_FloorDict.TryGetValue(floor, out var units))
            {
                if (units.Count <= 0)
                {
                    return num;
                }
                for (int i = 0, len = units.Count; i < len; i++)
                {
                    var unitId = units[i];
                    var subUnit = BattleField.GetUnit(unitId);
                    if (subUnit != null)
                    {
                        if (isDie || !subUnit.IsDie)
                        {
                            num++;
                        }
                    }
                }
            }
            return num;
        }

        /// <summary>
        /// Column counterpart of GetBattleFloorUnits, reading m_ColumnDict with the same array and
        /// empty-list rules.
        /// </summary>
        public LongArray GetBattleColumnUnits(int column, bool isDie = false, LongArray array = null)
        {
            if (m_ColumnDict.TryGetValue(column, out var units))
            {
                if (units.Count <= 0)
                {
                    return array;
                }
                if (array == null)
                {
                    var len = units.Count;
                    array = LongArray.Create(len);
                }                
                for (int i = 0, len = units.Count; i < len; i++)
                {
                    var unitId = units[i];
                    var subUnit = BattleField.GetUnit(unitId);
                    if (subUnit != null)
                    {
                        if (isDie || !subUnit.IsDie)
                        {
                            array.Add(subUnit.Id);
                        }
                    }
                }
            }
            return array;
        }

        public int GetBattleColumnUnitsNum(int column, bool isDie = false)
        {
            var num = 0;
            if (m_ColumnDict.TryGetValue(column, out var units))
            {
                if (units.Count <= 0)
                {
                    return num;
                }
                for (int i = 0, len = units.Count; i < len; i++)
                {
                    var unitId = units[i];
                    var subUnit = BattleField.GetUnit(unitId);
                    if (subUnit != null)
                    {
                        if (isDie || !subUnit.IsDie)
                        {
                            num++;
                        }
                    }
                }
            }
            return num;
        }

        //对应配置里的：BattleRelativePosType
        public LongArray GetBattleRelativeUnit(SubUnit fromUnit, string type, bool isDie = false)
        {
            // Selects this team's guards in slots 101 to 106 by their floor and column relative to
            // fromUnit, which may belong to another team. Multi-target types add every match.
            // Front, Rear, Opposite, FrontNear, RearNear and OppoSlot keep one best candidate in
            // tempUnit and add it after the loop. fromUnit itself is never included.
            if(fromUnit == null || fromUnit.UnitData == null)
            {
                return null;
            }

            // Capacity 6 matches the six guard slots, which is the most any type can add.
            var num = 6;
            var array = LongArray.Create(num);
            var floor = fromUnit.UnitData.Floor;
            var column = fromUnit.UnitData.Column;
            var slot = fromUnit.UnitData.Slot;
            SubUnit tempUnit = null;
            // isExcludeSelf marks the single-target types. For them the IID filter below is
            // bypassed, and the reference check subUnit != fromUnit does the excluding.
            bool isExcludeSelf = false;
            if (type == "Front" 
            || type == "Rear" 
            || type == "Opposite" 
            || type == "FrontNear" 
            || type == "RearNear" 
            || type == "OppoSlot")
            {
                isExcludeSelf = true;
            }

            for (int curSlot = 101; curSlot <= 106; curSlot++)
            {
                if (m_Slot2IID.TryGetValue(curSlot, out long iid))
                {
                    if (isExcludeSelf || iid != fromUnit.Id)
                    {
                        var subUnit = GetSubUnit(iid);
                        if (subUnit != null && subUnit != fromUnit)
                        {
                            if (isDie || !subUnit.IsDie)
                            {
                                switch (type)
                                {
                                    // Orthogonal neighbours only: same floor within one column, or
                                    // same column within one floor. Example: from floor 2, column
                                    // 2 it takes (2,1), (2,3), (1,2) and (3,2), but not (1,1).
                                    case "Around":
                                        if ((floor == subUnit.UnitData.Floor && (Mathf.Abs(column - subUnit.UnitData.Column) <= 1)) ||
                                            (column == subUnit.UnitData.Column && (Mathf.Abs(floor - subUnit.UnitData.Floor) <= 1)))
                                        {
                                            array.Add(subUnit.Id);
                                        }
                                        break;
                                    case "Cross":
                                        if (floor == subUnit.UnitData.Floor || column == subUnit.UnitData.Column)
                                        {
                                            array.Add(subUnit.Id);
                                        }
                                        break;
                                    case "Neighbor":
                                        if (floor == subUnit.UnitData.Floor && (Mathf.Abs(column - subUnit.UnitData.Column) <= 1))
                                        {
                                            array.Add(subUnit.Id);
                                        }
                                        break;
                                    case "ColNeighbor":
                                        if (column == subUnit.UnitData.Column && (Mathf.Abs(floor - subUnit.UnitData.Floor) <= 1))
                                        {
                                            array.Add(subUnit.Id);
                                        }
                                        break;
                                    case "Floor":
                                        if (floor == subUnit.UnitData.Floor)
                                        {
                                            array.Add(subUnit.Id);
                                        }
                                        break;
                                    case "Column":
                                        if (column == subUnit.UnitData.Column)
                                        {
                                            array.Add(subUnit.Id);
                                        }
                                        break;
                                    // Smaller column numbers count as the front: FrontAll takes
                                    // same-floor units whose column is below fromUnit's, and
                                    // RearAll takes those above it.
                                    case "FrontAll":
                                        if (floor == subUnit.UnitData.Floor && column > subUnit.UnitData.Column)
                                        {
                                            array.Add(subUnit.Id);
                                        }
                                        break;
                                    case "RearAll":
                                        if (floor == subUnit.UnitData.Floor && column < subUnit.UnitData.Column)
                                        {
                                            array.Add(subUnit.Id);
                                        }
                                        break;
                                    // Nearest column on the same floor; the strict comparison
                                    // keeps the first unit scanned on a tie. Example: from column
                                    // 2, units at columns 1 and 3 are equally near, so the one in
                                    // the lower slot wins.
                                    case "Opposite":
                                        if (floor == subUnit.UnitData.Floor)
                                        {
                                            if (tempUnit == null || (Mathf.Abs(column - tempUnit.UnitData.Column) > Mathf.Abs(column - subUnit.UnitData.Column)))
                                            {
                                                tempUnit = subUnit;
                                            }
                                        }
                                        break;
                                    // Lowest column on the same floor, regardless of where
                                    // fromUnit stands; Rear takes the highest.
                                    case "Front":
                                        if (floor == subUnit.UnitData.Floor && (tempUnit == null || tempUnit.UnitData.Column > subUnit.UnitData.Column))
                                        {
                                            tempUnit = subUnit;
                                        }
                                        break;
                                    case "Rear":
                                        if (floor == subUnit.UnitData.Floor && (tempUnit == null || tempUnit.UnitData.Column < subUnit.UnitData.Column))
                                        {
                                            tempUnit = subUnit;
                                        }
                                        break;
                                    // Exactly one column in front (fromUnit's column minus 1), and
                                    // the last matching unit scanned wins; RearNear does the same
                                    // for column plus 1.
                                    case "FrontNear":
                                        if (floor == subUnit.UnitData.Floor && column == subUnit.UnitData.Column + 1)
                                        {
                                            tempUnit = subUnit;
                                        }
                                        break;
                                    case "RearNear":
                                        if (floor == subUnit.UnitData.Floor && column == subUnit.UnitData.Column - 1)
                                        {
                                            tempUnit = subUnit;
                                        }
                                        break;
                                    case "OppoSlot":
                                        // Compares slot numbers, so this picks the unit in this
                                        // team whose slot equals fromUnit's slot, which matters
                                        // when fromUnit is on the opposing team.
                                        if (curSlot == slot)
                                        {
                                            tempUnit = subUnit;
                                        }
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            // The single kept candidate is added only for the single-target types; multi-target
            // types already filled the array in the loop.
            if (isExcludeSelf && tempUnit != null && tempUnit != fromUnit)
            {
                array.Add(tempUnit.Id);
            }
            return array;
        }
        #endregion
        
        #endregion
      
        /// <summary>
        /// Keeps a list of unit IDs in OtherData under BehindKey. Adding creates the list on first
        /// use; removing does nothing when no list exists yet.
        /// </summary>
        public void RefreshBehindData(long id, bool isAdd)
        {
            var data = OtherData;
            if (data == null)
            {
                return;
            }

            if (isAdd)
            {
                if (!data.ContainsKey(BehindKey))
                {
                    data[BehindKey] = new List<long>();
                }
                var units = data.QueryLongList(BehindKey);
                units.Add(id);
            }
            else
            {
                var units = data.QueryLongList(BehindKey);
                units?.Remove(id);
            }
        }

        /// <summary>
        /// Returns null until something has been added, so callers must check for null.
        /// </summary>
        public List<long> GetBehindUnits()
        {
            var data = OtherData;
            if (data == null || !data.ContainsKey(BehindKey))
            {
                return null;
            }
            return data.QueryLongList(BehindKey);
        }

        /// <summary>
        /// Builds an enemy-camp BattleTeamData on BattleMgr.TempBattle from a record and runs
        /// Refresh to fill it. Ownership passes to the caller, who must Dispose it; a null record
        /// gives null.
        /// </summary>
        public static BattleTeamData CreateTempTeam(DData teamDb)
        {
            if (teamDb == null)
            {
                return null;
            }
            var teamData = Create<BattleTeamData>(null, BattleMgr.TempBattle, BattleCamp.Enemy);
            teamData.SetData(teamDb);
            teamData.Refresh();
            return teamData;
        }

        /// <summary>
        /// Builds a throwaway team only to read TotalPower and disposes it right away; a null
        /// record gives 0.
        /// </summary>
        public static long GetTempTeamPower(DData teamDb)
        {
            long power = 0;
            var teamData = CreateTempTeam(teamDb);
            if (teamData != null)
            {
                power = teamData.TotalPower;
                teamData.Dispose();
            }
            return power;
        }

        /// <summary>
        /// Scales a record toward a target power: the ratio target / current is added to the
        /// record's TeamPlus, and the team is rebuilt to read the new power. Example: a target of
        /// 1200 over a current 1000 adds 1.2. The caller's teamDb is modified. When the ratio is
        /// not positive, the unscaled power is returned.
        /// </summary>
        public static long GetTempTeamPower2Target(DData teamDb, long targetPower)
        {
            long power = 0;
            var teamData = CreateTempTeam(teamDb);
            if (teamData != null)
            {
                power = teamData.TotalPower;
                var percent = (Fix64)(targetPower / (float)power);
                if (percent > Fix64.zero)
                {
                    teamDb.PlusFix64("TeamPlus", percent);
                    teamData.Dispose();
                    teamData = CreateTempTeam(teamDb);
                    power = teamData.TotalPower;
                }
                teamData.Dispose();
            }
            return power;
        }

        /// <summary>
        /// 参考队伍生成队伍，只能生成自己的，因为需要上阵单位
        /// </summary>
        public static DData CreateRefRobotTeam(long randomId, DData demoDb, Fix64 percent = default)
        {
            // Works on a copy made by CopyEx, so demoDb keeps its data. Identity fields are
            // removed, then the copy is randomised in steps: shape, part units, guards and
            // leaders, guard positions, passive and collection skills, TeamPlus, drones and engram
            // forge. Draws come from the RandomX obtained for randomId, except the position
            // shuffle, which calls SortRandom without it.
            if (demoDb == null)
            {
                return null;
            }
            var random = RandomX.Get(randomId);
            var fullDb = new DData();
            fullDb.CopyEx(demoDb);
            fullDb.Remove("Name");
            fullDb.Remove("Icon");
            fullDb.Remove("Frame");
            fullDb.Remove("Title");
            var teamDb = fullDb.QueryData("team");
            //形状
            teamDb.Remove("ReinforcementsSet");
            // Pool of shapes that are not disabled; one is picked for the team, and the same list
            // later supplies the passive skills.
            var shapeAll = ShapesConfigCategory.Instance.GetAll();
            var shapes = new List<ShapesConfig>();
            for (int i = 0; i < shapeAll.Length; i++)
            {
                var config = shapeAll[i] as ShapesConfig;
                if (config != null && !config.IsDisable())
                {
                    shapes.Add(config);
                }
            }
            var rValue = random.Next(shapes.Count);
            var shape = shapes[rValue];
            teamDb.SetInt("Shape", shape.Id);
            var checkType = UnitCheckType.Disable;
            var slotInfos = teamDb.QueryDataList("SlotInfos");
            //守护者列表
            var leaders = UnitConfigCategory.Instance.GetCheckUnitIdList(UnitType.Guard,checkType);
            ListHelper.SortRandom(leaders, random);
            //替换掉英雄的列表
            var ids = new List<int>();
            var existUids = new HashSet<int>();
            var haveCharger = false;
            // This first pass only detects whether any slot holds a Charger; reinforcement slots
            // can become leaders only when one does.
            for (int i = 0; i < slotInfos.Count; i++)
            {
                var slotInfo = slotInfos[i];
                var unitId = slotInfo.QueryInt("UnitId");
                var unitCfg = UnitConfigCategory.Instance.Get(unitId);
                if (unitCfg != null && unitCfg.UnitType == UnitType.Charger)
                {
                    haveCharger = true;
                    break;
                }
            }
            for (int i = 0; i < slotInfos.Count; i++)
            {
                var slotInfo = slotInfos[i];
                var slotId = slotInfo.QueryInt("Slot");
                var unitId = slotInfo.QueryInt("UnitId");
                //司令官直接设为10000号单位防止槽位匹配不出背景单位
                if (slotId == 10000)
                {
                    continue;
                }
                else if (slotId == 301) //军团
                {
                    var partID = GetRandPart(UIPartOpenType.Army, random);
                    slotInfo.SetInt("UnitId", partID);
                    continue;
                }
                else if (slotId == 302) //炮台
                {
                    var partID = GetRandPart(UIPartOpenType.Turret, random);
                    slotInfo.SetInt("UnitId", partID);
                    continue;
                }
                else if (slotId == 304) //装甲
                {
                    var partID = GetRandPart(UIPartOpenType.Armor, random);
                    slotInfo.SetInt("UnitId", partID);
                    continue;
                }
                var isGuard = slotId >= 101 && slotId <= 106;
                var isLeader = slotId >= 201 && slotId <= 202;
                // A reinforcement slot becomes a guard when the team has no Charger; otherwise
                // random.Next(2) decides. Because of short-circuit evaluation, that draw happens
                // only when a Charger exists, which shifts every later draw from the same RandomX.
                if (UnitSlotConfigCategory.Instance.IsReinforcements(slotId))
                {
                    //增援英雄队一定抽出侍从否则抽到守护者
                    if (!haveCharger || random.Next(2) == 0)
                    {
                        isGuard = true;
                    }
                    else
                    {
                        isLeader = true;
                    }
                }
                if (isLeader)
                {
                    // Leaders keep their level roll from RandUnitLv and are swapped for a Charger
                    // of the same quality. Candidates are scanned from the end of the shuffled
                    // list: disabled ones are dropped, and those already used, of lower draw type,
                    // limited-draw or without config are skipped. The first acceptable candidate
                    // is kept as a fallback, and an exact quality match replaces it and ends the
                    // scan.
                    var unitCfg = UnitConfigCategory.Instance.Get(unitId);
                    var drawType = unitCfg?.GetUnitExDrawType() ?? ExDrawType.None;
                    var quality = UnitConfigCategory.Instance.GetUnitQuality(unitId);
                    RandUnitLv(unitId, slotInfo, random);
                    var removeFilterId = 0;//每次满足条件数据程序员期望排序在靠后的，存储处理
                    var charger = UnitConfigCategory.Instance.GetCheckUnitIdList(UnitType.Charger, (Quality)quality, checkType);
                    ListHelper.SortRandom(charger, random);
                    if (charger != null && charger.Count > 0)
                    {
                        for (int oa = charger.Count - 1; oa >= 0; oa--)
                        {
                            if (UnitConfigCategory.Instance.IsUnitDisable(charger[oa]))
                            {
                                charger.RemoveAt(oa);
                                continue;
                            }
                            if (existUids.Contains(charger[oa]))
                            {
                                continue;
                            }
                            var tempUnitCfg = UnitConfigCategory.Instance.Get(charger[oa]);
                            if(tempUnitCfg != null)
                            {
                                var tempDrawType = tempUnitCfg.GetUnitExDrawType();
                                if (drawType > tempDrawType)
                                    continue;
                                if (tempUnitCfg.IsLimitDraw)
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                continue;
                            }
                            //英雄卡1-5星，侍从必1-5星
                            if (removeFilterId == 0)
                            {
                                removeFilterId = charger[oa];
                            }
                            if (UnitConfigCategory.Instance.GetUnitQuality(charger[oa]) == quality)
                            {
                                removeFilterId = charger[oa];
                                break;
                            }
                        }
                        // If nothing qualified, the slot keeps its original unit. Otherwise the
                        // pick is recorded in existUids, so another leader slot cannot reuse it.
                        if (removeFilterId > 0)
                        {
                            existUids.Add(removeFilterId);
                            slotInfo.SetInt("UnitId", removeFilterId);
                        }
                    }
                }
                else if (isGuard)
                {
                    var unitCfg = UnitConfigCategory.Instance.Get(unitId);
                    var limitGuardCard = unitCfg?.IsLimitDraw ?? false;
                    if (unitCfg != null)//侍从增援不限制
                    {
                        limitGuardCard = unitCfg.IsLimitDraw && unitCfg.UnitType == UnitType.Guard;
                    }
                    // Guard replacement scans the pool from its end: disabled IDs are removed, and
                    // candidates of lower draw type or limited draw are skipped. The first one
                    // with the same quality replaces the unit and leaves the pool; without a match
                    // the original unit stays. Either way the entry's index goes into ids for the
                    // position shuffle.
                    var drawType = UnitConfigCategory.Instance.Get(unitId)?.GetUnitExDrawType() ?? ExDrawType.None;
                    var quality = UnitConfigCategory.Instance.GetUnitQuality(unitId);
                    RandUnitLv(unitId, slotInfo, random);
                    for (int oa = leaders.Count - 1; oa >= 0; oa--)
                    {
                        if (UnitConfigCategory.Instance.IsUnitDisable(leaders[oa]))
                        {
                            leaders.RemoveAt(oa);
                            continue;
                        }

                        var tempUnitCfg = UnitConfigCategory.Instance.Get(leaders[oa]);
                        var tempDrawType = tempUnitCfg?.GetUnitExDrawType() ?? ExDrawType.None;
                        if (drawType > tempDrawType)
                            continue;
                        
                        var isLimit = tempUnitCfg?.IsLimitDraw ?? false;//增援卡限制
                        if (!isLimit && UnitConfigCategory.Instance.GetUnitQuality(leaders[oa]) == quality)
                        {
                            var tempUnitID = leaders[oa];
                            slotInfo.SetInt("UnitId", tempUnitID);
                            leaders.RemoveAt(oa);
                            break;
                        }

                    }
                    ids.Add(i);
                }
            }
            // Shuffles guard entries among their positions. Each swap exchanges two entries in
            // slotInfos and also their Slot values, so every list position keeps its original Slot
            // number and only the units move. Example: position 0 (slot 101, unit A) swapped with
            // position 2 (slot 103, unit B) leaves B at position 0 with slot 101 and A at position
            // 2 with slot 103.
            if (ids.Count > 0)
            {
                //剩下随机插入
                var gotos = new List<int>(ids);
                ListHelper.SortRandom(gotos);
                for (int i = 0; i < ids.Count; i++)
                {
                    var nowSlotInfo = slotInfos[ids[i]];
                    var gotoSlotInfo = slotInfos[gotos[i]];
                    slotInfos[ids[i]] = gotoSlotInfo;
                    slotInfos[gotos[i]] = nowSlotInfo;
                    //同时替换slot位置
                    var cacheSlot = nowSlotInfo.QueryInt("Slot");
                    nowSlotInfo.SetInt("Slot", gotoSlotInfo.QueryInt("Slot"));
                    gotoSlotInfo.SetInt("Slot", cacheSlot);
                }
            }
            //被动技能
            var skills = fullDb.QueryData("Skills");
            // Each passive skill slot is overwritten with the skill of a shape picked by
            // SelectNFromM over shapes.Count - 1 and shifted by one, so the picks index the shape
            // list from its second entry on. New skill UIDs are added to Skills at level 1 when
            // absent.
            var skillSlots = fullDb.QueryIntList("SkillSlots");
            if (skillSlots != null && skillSlots.Count > 0)
            {
                var values = random.SelectNFromM(shapes.Count - 1, skillSlots.Count);
                for (int i = 0; i < skillSlots.Count; i++)
                {
                    var tempId = values[i] + 1;
                    var tempShape = shapes[tempId];
                    skillSlots[i] = tempShape.Skill;
                    var skillId = RadixHelper.UID(tempShape.Skill);
                    if (!skills.ContainsKey(skillId))
                    {
                        skills.Add(skillId, 1);
                    }
                }
            }
            // Collection skill slots are filled the same way from the collection groups, without
            // the index offset.
            skillSlots = fullDb.QueryIntList("CollectionSkills");
            if (skillSlots != null && skillSlots.Count > 0)
            {
                var collGroups = CollectionGroupConfigCategory.Instance.GetAll();
                var values = random.SelectNFromM(collGroups.Length, skillSlots.Count);
                for (int i = 0; i < skillSlots.Count; i++)
                {
                    var config = collGroups[values[i]] as CollectionGroupConfig;
                    skillSlots[i] = config.Skill;
                    var skillId = RadixHelper.UID(config.Skill);
                    if (!skills.ContainsKey(skillId))
                    {
                        skills.Add(skillId, 1);
                    }
                }
            }
            // A positive percent is added to TeamPlus, the same field GetTempTeamPower2Target uses
            // to scale power.
            if (percent > Fix64.zero)
            {
                fullDb.PlusFix64("TeamPlus", percent);
            }

            // 无人机
            var drones = fullDb.QueryData("Drones");
            // Drones are regenerated only when the demo had some: the old set is cleared, and
            // getLen is random.Next(min, dConfigCount) + 1. With an exclusive upper bound, a demo
            // that owns every drone config gets 4 to dConfigCount drones, and any other demo gets
            // 1 to dConfigCount. Drone IDs are the picked indexes plus one, as strings.
            var droneCount = drones?.Count ?? 0;
            if (droneCount > 0)
            {
                drones.Clear();
                var dConfigCount = DroneConfigCategory.Instance.Count;
                var haveAll = droneCount >= dConfigCount;
                var getLen = random.Next(haveAll ? 3 : 0, dConfigCount) + 1;
                var maxLevel = DroneLevelConfigCategory.Instance.GetMaxLevel(1);
                var maxStageLevel = DroneStarConfigCategory.Instance.GetMaxLevel(1);
                var result = random.SelectNFromM(dConfigCount, getLen);
                for (int i = 0; i < result.Length; i++)
                {
                    var droneId = (result[i] + 1).ToString();
                    var ens = DroneEns.Create(null, droneId);
                    ens.Level = random.Next(0, maxLevel) + 1;
                    // Break level follows the tens of the level and is capped at 4 from level 41:
                    // level 37 gives 3, and level 45 gives 4.
                    ens.BreakLevel = ens.Level >= 41 ? 4 : ens.Level / 10;
                    ens.StarLevel = random.Next(0, maxStageLevel) + 1;
                    drones.Set(droneId, ens.GetDData());
                }
            }
            RandomEngramForge(fullDb, random);
            return fullDb;
        }

        /// <summary>
        /// For each item in slots 1 to 4, draws another config of the same quality, a star and
        /// awake level, and new attributes. The skill item in the same slot gets the new ID and
        /// skill level. If it carried a child (cid), the new config must accept children and the
        /// child is rerolled too; otherwise cid and clv are removed. usedIds keeps every pick,
        /// parents and children alike, unique across the team.
        /// </summary>
        private static void RandomEngramForge(DData fullDb, RandomX randomX)
        {
            var items = fullDb.QueryDataList("EngramForgeItems");
            var skillData = fullDb.QueryData("EngramForgeSkillItems");
            var skillItems = skillData?.QueryDataList("list");
            if (items == null || items.Count <= 0)
            {
                return;
            }

            // When no configs exist at all, the items keep their data.
            var configs = GetEngramForgeItemConfigs();
            if (configs.Count <= 0)
            {
                return;
            }

            var skillItemBySlot = new Dictionary<int, DData>();
            if (skillItems != null)
            {
                for (int i = 0; i < skillItems.Count; i++)
                {
                    var skillItem = skillItems[i];
                    var skillSlot = skillItem?.QueryInt("slot") ?? 0;
                    if (skillSlot > 0)
                    {
                        skillItemBySlot[skillSlot] = skillItem;
                    }
                }
            }

            var usedIds = new HashSet<int>();
            for (int i = 0; i < items.Count; i++)
            {
                var item = items[i];
                var slot = item?.QueryInt("slot") ?? 0;
                // Items outside slots 1 to 4 are left untouched.
                if (slot <= 0 || slot > 4)
                {
                    continue;
                }

                var currentId = item.QueryInt("classId");
                var currentConfig = EngramForgeItemConfigCategory.Instance.Get(currentId);
                skillItemBySlot.TryGetValue(slot, out var skillItem);
                var needChild = (skillItem?.QueryInt("cid") ?? 0) > 0;
                var randomConfig = RandomEngramForgeConfig(configs, currentConfig?.Quality ?? 0,
                    currentId, usedIds, randomX, needChild);
                // When no candidate is left, the item and its skill item keep their data.
                if (randomConfig == null)
                {
                    continue;
                }

                usedIds.Add(randomConfig.Id);
                var levelInfo = RandomEngramForgeLevel(randomConfig, randomX);
                item.SetInt("classId", randomConfig.Id);
                item.SetInt("st", levelInfo.Star);
                item.SetInt("ak", levelInfo.Awake);
                item.SetData("attrs", CreateEngramForgeAttrs(randomConfig, randomX));

                if (skillItem != null)
                {
                    skillItem.SetInt("id", randomConfig.Id);
                    skillItem.SetInt("lv", levelInfo.SkillLevel);
                    var childClassId = skillItem.QueryInt("cid");
                    if (childClassId > 0)
                    {
                        var childCurrentConfig = EngramForgeItemConfigCategory.Instance.Get(childClassId);
                        var childRandomConfig = RandomEngramForgeConfig(configs,
                            childCurrentConfig?.Quality ?? 0, childClassId, usedIds, randomX);
                        if (childRandomConfig != null)
                        {
                            usedIds.Add(childRandomConfig.Id);
                            var childLevelInfo = RandomEngramForgeLevel(childRandomConfig, randomX);
                            skillItem.SetInt("cid", childRandomConfig.Id);
                            skillItem.SetInt("clv", childLevelInfo.SkillLevel);
                        }
                    }
                    else
                    {
                        skillItem.Remove("cid");
                        skillItem.Remove("clv");
                    }
                }
            }
        }

        private static List<EngramForgeItemConfig> GetEngramForgeItemConfigs()
        {
            var configs = new List<EngramForgeItemConfig>();
            foreach (var config in EngramForgeItemConfigCategory.Instance.Values)
            {
                if (config != null)
                {
                    configs.Add(config);
                }
            }
            return configs;
        }

        /// <summary>
        /// The candidate search widens in up to three passes: first the same quality, excluding the
        /// current ID and used IDs; then any quality; then the current ID is allowed back. Example:
        /// a Gold item whose only other Gold config is already used falls through to any unused
        /// config of another quality. Returns null when even the last pass finds nothing.
        /// </summary>
        private static EngramForgeItemConfig RandomEngramForgeConfig(List<EngramForgeItemConfig> configs,
            int quality, int excludeId, HashSet<int> usedIds, RandomX randomX, bool requireChildSlot = false)
        {
            var candidates = new List<EngramForgeItemConfig>();
            for (int i = 0; i < configs.Count; i++)
            {
                var config = configs[i];
                if (config == null || config.Id == excludeId || usedIds.Contains(config.Id))
                {
                    continue;
                }
                if (!IsEngramForgeCandidateValid(config, requireChildSlot))
                {
                    continue;
                }
                if (quality <= 0 || config.Quality == quality)
                {
                    candidates.Add(config);
                }
            }

            // The second pass runs only when a quality was given, because a quality of 0 already
            // accepted every quality in the first pass.
            if (candidates.Count <= 0 && quality > 0)
            {
                for (int i = 0; i < configs.Count; i++)
                {
                    var config = configs[i];
                    if (config == null || config.Id == excludeId || usedIds.Contains(config.Id))
                    {
                        continue;
                    }
                    if (!IsEngramForgeCandidateValid(config, requireChildSlot))
                    {
                        continue;
                    }
                    candidates.Add(config);
                }
            }

            // The last pass lets the item keep its current config when that is the only unused
            // valid one.
            if (candidates.Count <= 0 && excludeId > 0)
            {
                for (int i = 0; i < configs.Count; i++)
                {
                    var config = configs[i];
                    if (config == null || usedIds.Contains(config.Id))
                    {
                        continue;
                    }
                    if (!IsEngramForgeCandidateValid(config, requireChildSlot))
                    {
                        continue;
                    }
                    candidates.Add(config);
                }
            }

            if (candidates.Count <= 0)
            {
                return null;
            }

            return candidates[randomX.Next(candidates.Count)];
        }

        private static bool IsEngramForgeCandidateValid(EngramForgeItemConfig config, bool requireChildSlot)
        {
            // When a child slot is required, only configs that CanEquipEngramForgeChild accepts
            // qualify.
            return config != null && (!requireChildSlot || EngramForgeInfoExtension.CanEquipEngramForgeChild(config));
        }

        /// <summary>
        /// Draws config.EntryNum attribute entries, each with a distinct attribute index from the
        /// quality's weights and a level from the level weights, stored as a{i} and l{i}. An entry
        /// whose draw fails is skipped without renumbering, so the keys can have gaps (a0, a2).
        /// Returns an empty record when the config or any pool is missing.
        /// </summary>
        private static DData CreateEngramForgeAttrs(EngramForgeItemConfig config, RandomX randomX)
        {
            var attrs = new DData();
            if (config == null)
            {
                return attrs;
            }

            var attrPool = EngramForgeInfoExtension.GetEngramForgeAttrPool(config.Quality);
            var attrWeights = EngramForgeInfoExtension.GetEngramForgeAttrWeight(config.Quality);
            var levelWeights = EngramForgeInfoExtension.GetEngramForgeAttrLevelWeights(config.Quality);
            if (attrPool == null || attrWeights == null || levelWeights == null)
            {
                return attrs;
            }

            var usedAttrIndexes = new HashSet<int>();
            for (int i = 0; i < config.EntryNum; i++)
            {
                var attrIndex = SelectEngramForgeAttrIndex(attrWeights, usedAttrIndexes, randomX);
                var level = randomX.Select(levelWeights, -1);
                if (attrIndex < 0 || attrIndex >= attrPool.Length || level < 0)
                {
                    continue;
                }

                usedAttrIndexes.Add(attrIndex);
                attrs.Set($"a{i}", attrIndex);
                attrs.SetInt($"l{i}", level);
            }

            return attrs;
        }

        /// <summary>
        /// Weighted pick that zeroes the weights of indexes already used. Example: weights [5,0,3]
        /// with index 0 used become [0,0,3], so index 2 is chosen. When Select returns a negative
        /// value, the first unused index is returned instead, and -1 only when every index is used.
        /// </summary>
        private static int SelectEngramForgeAttrIndex(int[] attrWeights, HashSet<int> usedAttrIndexes,
            RandomX randomX)
        {
            if (attrWeights == null || attrWeights.Length == 0)
            {
                return -1;
            }

            var candidateWeights = new int[attrWeights.Length];
            for (int i = 0; i < attrWeights.Length; i++)
            {
                candidateWeights[i] = usedAttrIndexes != null && usedAttrIndexes.Contains(i) ? 0 : attrWeights[i];
            }

            var selected = randomX.Select(candidateWeights, -1);
            if (selected >= 0)
            {
                return selected;
            }

            for (int i = 0; i < attrWeights.Length; i++)
            {
                if (usedAttrIndexes == null || !usedAttrIndexes.Contains(i))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Star is 1 to 5. Awakening from 0 to 5 is drawn only for Gold-or-better configs at 5
        /// stars, so other results consume no awake draw. Skill level is star plus awake, kept
        /// between 1 and the cap: Gold at 5 stars with awake 3 gives 8, and a lower quality at 4
        /// stars gives 4 and can never exceed 5.
        /// </summary>
        private static EngramForgeRobotLevel RandomEngramForgeLevel(EngramForgeItemConfig config,
            RandomX randomX)
        {
            var star = randomX.Next(1, EngramForgeMaxStar + 1);
            var awake = CanRandomEngramForgeAwake(config, star)
                ? randomX.Next(0, EngramForgeMaxAwake + 1)
                : 0;
            return new EngramForgeRobotLevel
            {
                Star = star,
                Awake = awake,
                SkillLevel = GetEngramForgeSkillLevel(config, star, awake)
            };
        }

        private static bool CanRandomEngramForgeAwake(EngramForgeItemConfig config, int star)
        {
            return config != null && config.Quality.IsQualityGreaterOrEqual(Quality.Gold) &&
                   star >= EngramForgeMaxStar;
        }

        private static int GetEngramForgeSkillLevel(EngramForgeItemConfig config, int star, int awake)
        {
            var levelCap = config != null && config.Quality.IsQualityGreaterOrEqual(Quality.Gold) ? 10 : 5;
            if (levelCap <= 0)
            {
                levelCap = 1;
            }
            return Math.Max(1, Math.Min(levelCap, star + awake));
        }

        /// <summary>
        /// Result of one engram forge level roll; its fields are written as st, ak, lv and clv.
        /// </summary>
        private struct EngramForgeRobotLevel
        {
            public int Star;
            public int Awake;
            public int SkillLevel;
        }

        /// <summary>
        /// Raises the record's quality to at least the unit's minimum, looks up the level cap for
        /// that quality, and shifts a level below the cap by -12 to 12, clamped between 1 and the
        /// cap. Example: level 30, cap 35 and a roll of +9 give 35; level 5 and a roll of -10 give
        /// 1. Levels at or above the cap stay as they are.
        /// </summary>
        private static void RandUnitLv(int unitId, DData slotInfo, RandomX random)
        {
            int rMinQ = UnitConfigCategory.Instance.GetUnitQuality(unitId); //最小品质
            int cQ = slotInfo.QueryInt("Quality");  //传入的品质
            if (cQ.IsQualitySmaller(rMinQ))
            {
                cQ = rMinQ;
            }
            int rMaxLv = UnitQualityConfigCategory.Instance.GetMaxLevelByQuality(unitId, cQ); //最大等级
            var level = slotInfo.QueryInt("Level");
            if (level < rMaxLv)       //如果当前等级比最大等级小的话 相差12级
            {
                int mV = random.Next(-12, 13);
                level += mV;
                if (level > rMaxLv)
                {
                    level = rMaxLv;
                }
                if (level < 1)
                {
                    level = 1;
                }
                slotInfo.SetInt("Level", level);
            }
        }

        /// <summary>
        /// 获取部队ID
        /// </summary>
        public static int GetRandPart(UIPartOpenType type, RandomX randomX)
        {
            // Uniform pick from the part synthesis units registered for the given part type.
            List<int> unitIdList = PartSyntgesisConfigCategory.Instance.GetPartSynthesisCellUnits(type);
            int value = randomX.Next(unitIdList.Count);
            int unitId = unitIdList[value];
            return unitId;
        }
      

        //所有围墙单位
        public int GuardCount
        {
            get
            {
                // CastleTargets holds both guards and armor units; one is subtracted when slot 304
                // is occupied. Example: five guards plus the slot-304 unit give 6 - 1 = 5.
                var len = CastleTargets.Count;
                if (BottomIID > 0)
                    len--;
                return len;
            }
        }

        //护盾IID
        public long BottomIID
        {
            get
            {
                // Slot 304's IID, or 0 when the slot is empty; the slot 302 and 301 properties
                // below follow the same rule, so 0 means no unit.
                if (m_Slot2IID.TryGetValue(304, out long iid))
                {
                    return iid;
                }
                return 0;
            }
        }

        public long TurretIID
        {
            get
            {
                if (m_Slot2IID.TryGetValue(302, out long iid))
                {
                    return iid;
                }
                return 0;
            }
        }

        public long ArmyIID
        {
            get
            {
                if (m_Slot2IID.TryGetValue(301, out long iid))
                {
                    return iid;
                }
                return 0;
            }
        }

        public bool HasUnitId(int unitId)
        {
            return m_ID2Unit.ContainsKey(unitId);
        }
        /// <summary>
        /// Live key view of m_ID2Unit: it changes with the team and must not be enumerated while
        /// units are bound or unbound.
        /// </summary>
        public IEnumerable<int> GetUnitIds()
        {
            return m_ID2Unit.Keys;
        }

        public bool HasUnit(long unitIId)
        {
            return m_IID2Slot.ContainsKey(unitIId);
        }

        public UnitData GetUnit(long iid)
        {
            return m_Units.GetValue(iid);
        }

        public UnitData GetUnitByUnitId(int unitId)
        {
            if (m_ID2Unit.TryGetValue(unitId, out long iid))
            {
                return GetUnit(iid);
            }
            return null;
        }

        public UnitData GetUnitBySlot(int slot)
        {
            if (m_Slot2IID.TryGetValue(slot, out long iid))
            {
                return GetUnit(iid);
            }
            return null;
        }

        public long GetIIDBySlot(int slot)
        {
            if (m_Slot2IID.TryGetValue(slot, out long iid))
            {
                return iid;
            }
            return 0;
        }

        /// <summary>
        /// Returns 0 for no slot, both for a null unit and for an IID not in the team.
        /// </summary>
        public int GetSlot(UnitData unitData)
        {
            if (unitData == null)
            {
                return 0;
            }
            return GetSlot(unitData.UnitIID);
        }

        public int GetSlot(long iid)
        {
            if (m_IID2Slot != null && m_IID2Slot.TryGetValue(iid, out var slot))
            {
                return slot;
            }
            return 0;
        }

        public int GetSlotByUnitId(int unitId)
        {
            if (m_ID2Unit.TryGetValue(unitId, out var iid) && m_IID2Slot.ContainsKey(iid))
            {
                return m_IID2Slot[iid];
            }
            return 0;
        }

        /// <summary>
        /// Lowest occupied slot number, so guard 101 comes before leader 201. An empty team looks
        /// up int.MaxValue, which returns null unless that slot is mapped.
        /// </summary>
        public UnitData GetFirstForPreview()
        {
            var firstSlot = int.MaxValue;
            foreach (var curSlot in m_Slot2IID.Keys)
            {
                if (curSlot < firstSlot)
                {
                    firstSlot = curSlot;
                }
            }
            return GetUnitBySlot(firstSlot);
        }

        /// <summary>
        /// Walks the slot configs of the given type in config order. A free slot the player has
        /// unlocked is returned, and an occupied one is skipped, except for the single-part types
        /// Amplifier, Armor, Army and Turret, whose occupied slot is returned so a new unit
        /// replaces the old one. Returns 0 when nothing fits.
        /// </summary>
        public int GetAvailableSlot(UnitType unitType, Player player)
        {
            var configs = UnitSlotConfigCategory.Instance.Values;
            foreach (var config in configs)
            {
                if (config.UnitType == unitType)
                {
                    if (m_Slot2IID.ContainsKey(config.Id))
                    {
                        if (unitType == UnitType.Amplifier || unitType == UnitType.Armor || unitType == UnitType.Army || unitType == UnitType.Turret)
                        {
                            return config.Id;
                        }
                        continue;
                    }
                    if (player.IsSlotUnlock(config.Id))
                    {
                        return config.Id;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns the internal list itself, so a caller that changes it alters the team's IID
        /// list.
        /// </summary>
        public List<long> GetAllUnit()
        {
            return m_UnitIIDs;
        }

        public List<UnitData> GetUnitDatas()
        {
            return m_Units.Values.ToList();
        }

        /// <summary>
        /// Built from UnitData alone, so dead units are included, unlike GetBattleHeros.
        /// </summary>
        public List<UnitData> GetUnitHeroList()
        {
            var list = new List<UnitData>();
            for (int i = 101; i <= 106; i++)
            {
                var unitData = GetUnitBySlot(i);
                if (unitData != null)
                {
                    list.Add(unitData);
                }
            }
            for (int i = 201; i <= 202; i++)
            {
                var unitData = GetUnitBySlot(i);
                if (unitData != null)
                {
                    list.Add(unitData);
                }
            }
            return list;
        }

        /// <summary>
        /// Army (301), turret (302) and slot 304, in that order, skipping empty slots.
        /// </summary>
        public List<UnitData> GetUnitPartList()
        {
            List<UnitData> list = new List<UnitData>(3);
            UnitData unitData = GetUnitBySlot(301);
            if(unitData != null)
            {
                list.Add(unitData);
            }
            unitData = GetUnitBySlot(302);
            if(unitData != null)
            {
                list.Add(unitData);
            }
            unitData = GetUnitBySlot(304);
            if(unitData != null)
            {
                list.Add(unitData);
            }
            return list;
        }

        /// <summary>
        /// 部分情况IID将会重定向, 不可通过UnitMgr.Get调取, 所以使用下面的函数
        /// 不会返回null
        /// </summary>
        public List<long> GetFloorUnits(int floor)
        {
            if (m_FloorDict.TryGetValue(floor, out var list))
            {
                return list;
            }
            return GlobalConstant.DefaultList;
        }

        public List<long> GetColumnUnits(int column)
        {
            if (m_ColumnDict.TryGetValue(column, out var list))
            {
                return list;
            }
            return GlobalConstant.DefaultList;
        }

        /// <summary>
        /// Floor and column come from CastleHelper for the current CastleModel and slot, so
        /// CastleModel must be set before binding for SetFloor and SetColumn to use the right
        /// layout. A unit without a slot maps to 0.
        /// </summary>
        public int GetFloor(UnitData unitData)
        {
            var slot = GetSlot(unitData);
            if (slot > 0)
            {
                return SingleComponent<CastleHelper>.Instance.GetCastleFloor(CastleModel, slot);
            }
            return 0;
        }

        public int GetColumn(UnitData unitData)
        {
            var slot = GetSlot(unitData);
            if (slot > 0)
            {
                return SingleComponent<CastleHelper>.Instance.GetCastleColumn(CastleModel, slot);
            }
            return 0;
        }

        
        /// <summary>
        /// IID2Appoint maps a skill ID to the IID of the unit appointed for it; GetSkillAppointUnit
        /// returns 0 when there is none.
        /// </summary>
        public bool IsHaveSkillAppoint(int skillId)
        {
            return IID2Appoint.ContainsKey(skillId);
        }

        public long GetSkillAppointUnit(int skillId)
        {
            if (IsHaveSkillAppoint(skillId))
            {
                return IID2Appoint[skillId];
            }
            return 0;
        }

        public bool IsUnlockReinforcements()
        {
            // Requires both that the team config allows reinforcements for RealDomainNo and that
            // slot 501 is in the unlocked slots list.
            if (!TeamConfig.EnableReinforcement(RealDomainNo))
            {
                return false;
            }
            return IsSlotUnlock(501);
        }

        public bool ExistReinforcements()
        {
            int slot = 501;
            return GetUnitBySlot(slot) != null;
        }

        public bool IsEnableReinforcements(int slot, int fromSlot, bool checkSlot = true)
        {
            // Turns the target slot into a hero index, and a slot without one (index 0 or less)
            // never accepts reinforcements. Otherwise the slot is allowed unless checkSlot is on
            // and the watcher set for fromSlot already contains that index. Example: a set of {2}
            // for slot 501 rejects a slot with index 2 and accepts index 3.
            int heroIndex = UnitSlotConfigCategory.Instance.GetHeroIndex(slot);
            if (heroIndex <= 0)
            {
                return false;
            }
            return !checkSlot || Slot2ReinforcementsSet == null || !Slot2ReinforcementsSet.TryGetValue(fromSlot, out HashSet<int> set)
                || !set.Contains(heroIndex);
        }

        /// <summary>
        /// Unlike GetBattleLeaders, returns team IIDs straight from the slot map without asking the
        /// battlefield, so dead units are included; null when both leader slots are empty.
        /// </summary>
        public LongArray GetLeaders()
        {
            LongArray leaders = null;
            var maxLen = 2;
            for (int i = 201; i <= 202; i++)
            {
                if (m_Slot2IID.TryGetValue(i, out long iid))
                {
                    if (leaders == null)
                    {
                        leaders = LongArray.Create(maxLen);
                    }
                    leaders.Add(iid);
                }
            }
            return leaders;
        }

        /// <summary>
        /// Data-side guard list; the job filter reads UnitData.UnitJob, and isDebug is passed to
        /// LongArray.Create.
        /// </summary>
        public LongArray GetGuards(int job = 0, bool isDebug = true)
        {
            LongArray guards = null;
            var maxLen = 6;
            for (int slot = 101; slot <= 106; slot++)
            {
                if (m_Slot2IID.TryGetValue(slot, out long iid))
                {
                    if (job == 0)
                    {
                        if (guards == null)
                        {
                            guards = LongArray.Create(maxLen, isDebug);
                        }
                        guards.Add(iid);
                    }
                    else
                    {
                        var unitData = GetUnit(iid);
                        if (unitData != null && (int)unitData.UnitJob == job)
                        {
                            if (guards == null)
                            {
                                guards = LongArray.Create(maxLen, isDebug);
                            }
                            guards.Add(iid);
                        }
                    }
                }
            }
            return guards;
        }

        /// <summary>
        /// Guards followed by leaders. The leader array is merged into the guard array and then
        /// disposed, so only the returned array needs disposing. Returns null when the team has
        /// neither guards nor leaders.
        /// </summary>
        public LongArray GetHeroes()
        {
            LongArray array = GetGuards(0);
            LongArray leaders = GetLeaders();
            if (array == null)
            {
                array = leaders;
            }
            else
            {
                array.AddRange(leaders);
                if (leaders != null)
                {
                    leaders.Dispose();
                }
            }
            return array;
        }

        public int GetHeroesCount()
        {
            var count = 0;
            var array = GetHeroes();
            if (array != null)
            {
                count = array.Length;
                array.Dispose();
            }
            return count;
        }

        public int GetGuardCount()
        {
            var count = 0;
            var array = GetGuards(0);
            if (array != null)
            {
                count = array.Length;
                array.Dispose();
            }
            return count;
        }

        public int GetLeaderCount()
        {
            var count = 0;
            var array = GetLeaders();
            if (array != null)
            {
                count = array.Length;
                array.Dispose();
            }
            return count;
        }

        /// <summary>
        /// Averages one stat over hero units. Atn and Int both read Attack, and any other attribute
        /// counts nothing, giving 0. The sum is divided by the count times remainder. Example:
        /// heroes with Hp 300 and 500 give 400 with remainder 1 and 40 with remainder 10; a
        /// remainder of 0 is treated as 1.
        /// </summary>
        public int GetHeroAverageData(UnitAttribute attr, int remainder = 1)
        {
            if (remainder == 0) remainder = 1;
            long data = 0;
            int num = 0;
            if (m_Units != null)
            {
                foreach (var value in m_Units.Values)
                {
                    if (value.IsHero)
                    {
                        switch (attr)
                        {
                            case UnitAttribute.Hp:
                                data += value.Hp;
                                num++;
                                break;
                            case UnitAttribute.Def:
                                data += value.Def;
                                num++;
                                break;
                            case UnitAttribute.Res:
                                data += value.Res;
                                num++;
                                break;
                            case UnitAttribute.Atn:
                            case UnitAttribute.Int:
                                data += value.Attack;
                                num++;
                                break;
                        }
                    }
                }
                if(data == 0 || num == 0)
                {
                    return MathUtil.Long2Int(data);
                }
                data /= num * remainder;
            }
            return MathUtil.Long2Int(data);
        }

        #region 装备专用

        /// <summary>
        /// Equipment hooks default to nothing; subclasses with equipment data override them.
        /// </summary>
        public virtual HeroEquipEns GetHeroEquip(long iid, int unitId, EquipType type)
        {
            return null;
        }

        public virtual bool CheckResonance(long iid)
        {
            return false;
        }

        #endregion

        #region 虚属性

        /// <summary>
        /// 数据类型: BattleData.CompleteData...
        /// </summary>
        public virtual int DataType
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// 制霸数据
        /// </summary>
        public virtual bool IsDomainData
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// 是否可拖动放置(临时队伍可编辑)
        /// </summary>
        public virtual bool CanEditFormation
        {
            // Defaults to IsDomainData, so overriding IsDomainData also makes a team editable
            // unless this property is overridden too.
            get
            {
                return IsDomainData;
            }
        }

        /// <summary>
        /// 预设数据
        /// </summary>
        public virtual bool IsPresetData
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// 当前战斗类型(仅用于模拟战斗的时候需要知道类型)
        /// </summary>
        public virtual BattleType BattleType
        {
            get
            {
                return BattleType.None;
            }
        }

        public virtual int DomainNo
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// 制霸团队战(Real:真正的)
        /// </summary>
        public virtual int RealDomainNo
        {
            get
            {
                return 0;
            }
        }

        public int LinkTeam
        {
            // Read from RealOwner rather than Owner, because SetOwner may move Owner to the linked
            // main team.
            get
            {
                return RealOwner?.LinkTeam ?? 0;
            }
        }

        #endregion

        #region 战斗场景相关 重定向

        public string Name { get; protected set; }
        /// <summary>战场相关信息</summary>
        public FightCamp FightCamp { get; protected set; }        
        /// <summary>1:左边部队 2:右边</summary>
        public int CampNo { get; protected set; }
        /// <summary> 物理锚点：1: 左 2: 右 </summary>
        public int SideNo { get; set; }
        /// <summary>所属阵营</summary>
        public BattleCamp BattleCamp { get; set; }
        /// <summary>所属人,实体</summary>
        public TeamEns Owner { get; protected set; }

        public TeamEns RealOwner { get; protected set; }
        /// <summary>数据</summary>
        public DData Data { get; protected set; }
        /// <summary>临时带出的数据</summary>
        public DData OtherData { get; protected set; }
        /// <summary>司令官数据</summary>
        public UnitData Castle { get; protected set; }
        /// <summary>军团数据</summary>
        public UnitData Army { get; protected set; }
        /// <summary>兵器数据</summary>
        public UnitData Leader { get; protected set; }
        /// <summary>队伍列表（跟随关系）</summary>
        public List<TeamData> TeamList { get; protected set; }
        /// <summary>槽位 </summary>
        public Dictionary<int, long> Slots => m_Slot2IID;
        /// <summary>种族统计</summary>
        public Dictionary<int, int> RaceDict => m_RaceDict;
        /// <summary>
        /// IDs of units bound with the Guard or Armor type (see BindUnitType); the Hp totals and
        /// the lose check read it.
        /// </summary>
        public List<long> CastleTargets { get; protected set; }
        /// <summary>玩家队伍</summary>
        public bool IsPlayer { get; protected set; }
        /// <summary>是司令官队伍</summary>
        public bool IsCastle { get; protected set; }

        public bool IsEnemy => BattleCamp == BattleCamp.Enemy;
        public string CastleModel { get; protected set; }

        public virtual int Shape => m_Shape;
        public int TeamNo => m_TeamNo;

        public TeamType TeamType => TeamConfig.GetTeamType(m_TeamNo);

        /// <summary>
        /// Returns 0 in the base class; the temporary power helpers read this after Refresh, so
        /// subclasses that compute power override it.
        /// </summary>
        public virtual long TotalPower => 0;
        #endregion
#region op
/// <summary>
/// Entry point called by Create: it sets the camp and rents every collection, which stay null until
/// it runs.
/// </summary>
public virtual void Awake(BattleCamp camp)
        {
            BattleCamp = camp;
            Initialize();
        }

        /// <summary>
        /// Rents the maps and lists from Pools, which OnDisposed returns. The floor and column maps
        /// are plain dictionaries whose per-key lists are rented instead. TeamList starts with this
        /// team only.
        /// </summary>
        protected virtual void Initialize()
        {
            UnitWeakPercent = Fix64.one;
            TeamList = new List<TeamData>() { this };
            OtherData = new DData();
            m_UnitIIDs = Pools.GetList<long>();
            m_IID2Slot = Pools.GetDict<long, int>();
            m_Slot2IID = Pools.GetDict<int, long>();
            m_ID2Unit = Pools.GetDict<int, long>();
            IID2Appoint = Pools.GetDict<int, long>();
            m_RaceDict = Pools.GetDict<int, int>();
            m_JobDict = Pools.GetDict<int, int>();
            m_QualityHeroDict = Pools.GetDict<int, int>();
            m_AttrHeroDict = Pools.GetDict<int, int>();
            m_FloorDict = new Dictionary<int, List<long>>();
            m_ColumnDict = new Dictionary<int, List<long>>();
            CastleTargets = Pools.GetList<long>();
            m_Units = Pools.GetDict<long, UnitData>();
            // Groups are created before BattleData so they can be bound to it straight away.
            Groups = AttrGroups.Create(OnGroupChange);
            BattleData = ETHotfix.BattleData.Create(true);
            BattleData.BindAttribGroup(Groups);
        }

        /// <summary>
        /// 整队属性变化
        /// </summary>
        protected void OnGroupChange(string attr, PropertyValue value)
        {
            OnGroupChgAction?.Invoke(attr, value);
        }

        /// <summary>
        /// Clears the roster so the instance can be reloaded. Units are disposed only when
        /// clearUnit is true; with false the UnitData objects stay in m_Units while the slot, ID
        /// and counter indexes that point to them are cleared.
        /// </summary>
        protected virtual void Reset(bool clearUnit = true)
        {
            UnitWeakPercent = Fix64.one;
            OtherData.Clear();
            m_UnitIIDs.Clear();
            m_IID2Slot.Clear();
            m_Slot2IID.Clear();
            m_ID2Unit.Clear();
            IID2Appoint.Clear();
            Slot2ReinforcementsSet?.Clear();
            m_RaceDict.Clear();
            m_JobDict.Clear();
            m_QualityHeroDict.Clear();
            m_AttrHeroDict.Clear();
            CastleTargets.Clear();
            OnGroupChgAction = null;
            for (int i = 1; i <= 3; i++)
            {
                if (m_FloorDict.TryGetValue(i, out var list))
                {
                    Pools.Release(list);
                }
                m_FloorDict.Clear();
            }
            for (int i = 1; i <= 3; i++)
            {
                if (m_ColumnDict.TryGetValue(i, out var list))
                {
                    Pools.Release(list);
                }
                m_ColumnDict.Clear();
            }
            if (m_Units != null & clearUnit)
            {
                foreach (var kv in m_Units)
                {
                    kv.Value.Dispose();
                }
                m_Units.Clear();
            }
            Castle = null;
            Army = null;
            Leader = null;

        }

        protected override void OnDisposed()
        {
            // Returns every pooled collection and sets it to null, so no roster query works
            // afterwards. Units are disposed together with their map, and the team leaves its
            // FightCamp.
            Pools.Release(m_UnitIIDs);
            m_UnitIIDs = null;
            Pools.Release(m_IID2Slot);
            m_IID2Slot = null;
            Pools.Release(m_Slot2IID);
            m_Slot2IID = null;
            Pools.Release(m_ID2Unit);
            m_ID2Unit = null;
            Pools.Release(IID2Appoint);
            IID2Appoint = null;
            Slot2ReinforcementsSet = null;
            Pools.Release(m_RaceDict);
            m_RaceDict = null;
            Pools.Release(m_JobDict);
            m_JobDict = null;
            Pools.Release(m_QualityHeroDict);
            m_QualityHeroDict = null;
            Pools.Release(m_AttrHeroDict);
            m_AttrHeroDict = null;
            for (int i = 1; i <= 3; i++)
            {
                if (m_FloorDict.TryGetValue(i, out var list))
                {
                    Pools.Release(list);
                }
            }
            m_FloorDict = null;
            for (int i = 1; i <= 3; i++)
            {
                if (m_ColumnDict.TryGetValue(i, out var list))
                {
                    Pools.Release(list);
                }
            }
            m_ColumnDict = null;
            Pools.Release(CastleTargets);
            CastleTargets = null;
            if (m_Units != null)
            {
                m_Units.ClearAndDispose();
                Pools.Release(m_Units);
                m_Units = null;
            }
            RemoveFightCamp();
            UnitWeakPercent = Fix64.one;
            SideNo = 0;
            OtherData = null;
            m_Shape = 0;
            IsPlayer = false;
            IsCastle = false;
            Owner = null;
            Data = null;
            Castle = null;
            Army = null;
            Leader = null;
            TeamList = null;
            BattleData?.Dispose();
            BattleData = null;
            Groups?.Dispose();
            Groups = null;
            OnGroupChgAction = null;
            CastleModel = string.Empty;
        }

        /// <summary>
        /// 绑定单位
        /// </summary>
        /// <param name="slot">坑位</param>
        protected void BindUnit(int slot, UnitData unit, bool isAdd = true)
        {
            // Adding writes the slot map (slot 0 is not mapped) and the IID list; m_IID2Slot and
            // m_Units are filled by the caller, as RefreshTeam does. Reinforcement-slot units stop
            // here and never count toward race, job, quality, trait, floor, column or type
            // bindings. Other units change counters by +1 or -1, so bind and unbind calls must
            // come in pairs to keep the counts right.
            if (isAdd)
            {
                if (slot != 0)
                {
                    m_Slot2IID[slot] = unit.UnitIID;
                }
                m_UnitIIDs.Add(unit.UnitIID);
            }
            else
            {
                m_Slot2IID.Remove(slot);
                m_UnitIIDs.Remove(unit.UnitIID);
            }

            if (unit.IsReinforcementsSlot)
            {
                return;
            }
            var addVal = isAdd ? 1 : -1;
            m_RaceDict.AddValue((int)unit.Race, addVal);
            m_JobDict.AddValue((int)unit.UnitJob, addVal);
            if (unit.IsHero)
            {
                m_QualityHeroDict.AddValue(unit.Quality, addVal);
                m_AttrHeroDict.AddValue((int)unit.Attr, addVal);
            }
            SetFloor(unit, isAdd);
            SetColumn(unit, isAdd);
            BindUnitType(unit, isAdd);
            // Battle units run AfterCreate once the team indexes have been updated for them.
            if (unit is BattleUnitData unitData)
            {
                unitData.AfterCreate();
            }
        }

        /// <summary>
        /// 绑定类型
        /// </summary>
        protected void BindUnitType(UnitData unit, bool isAdd = true)
        {
            // Castle, Army and Charger are single references that the latest bound unit
            // overwrites, while Guard and Armor units accumulate in CastleTargets. The castle sets
            // CastleModel only when no shape has set it yet.
            switch (unit.RefData.UnitType)
            {
                case UnitType.Army:
                    Army = isAdd ? unit : null;
                    break;
                case UnitType.Castle:
                    Castle = isAdd ? unit : null;
                    IsCastle = isAdd ? unit.IsBattleCastle : false;

                    if (string.IsNullOrEmpty(CastleModel))
                    {
                        CastleModel = Castle?.Model ?? string.Empty;
                    }
                    break;
                case UnitType.Guard:
                case UnitType.Armor:
                    if (isAdd)
                    {
                        CastleTargets.Add(unit.Id);
                        break;
                    }
                    CastleTargets.Remove(unit.Id);
                    break;
                case UnitType.Charger:
                    Leader = isAdd ? unit : null;
                    break;
            }
        }

        protected void SetFloor(UnitData unit, bool isAdd = true)
        {
            // Only guards are filed by floor. The list for a floor is rented on first use, even on
            // the removal path.
            if (unit.IsGuard)
            {
                var floor = GetFloor(unit);
                if (!m_FloorDict.TryGetValue(floor, out var list))
                {
                    list = Pools.GetList<long>();
                    m_FloorDict[floor] = list;
                }
                if (isAdd)
                {
                    list.Add(unit.Id);
                    return;
                }
                list.Remove(unit.Id);
            }
        }

        protected void SetColumn(UnitData unit, bool isAdd = true)
        {
            // Column counterpart of SetFloor, with the same guard-only rule and the same renting
            // on first use.
            if (unit.IsGuard)
            {
                var column = GetColumn(unit);
                if (!m_ColumnDict.TryGetValue(column, out var list))
                {
                    list = Pools.GetList<long>();
                    m_ColumnDict[column] = list;
                }
                if (isAdd)
                {
                    list.Add(unit.Id);
                    return;
                }
                list.Remove(unit.Id);
            }
        }

        public void SetOwner(TeamEns entity)
        {
            // RealOwner is always the given entity. Owner moves to the linked main team when
            // LinkTeam is positive and the container holds that team; otherwise it stays the
            // entity.
            RealOwner = Owner = entity;
            if (entity != null)
            {
                if (entity.LinkTeam > 0)//如果有跟随关系，转成跟随关系的主队
                {
                    var linkEns = (((IRoleEntity)entity).Container as TeamContainer)?.Get(entity.LinkTeam);
                    if (linkEns != null)
                    {
                        Owner = linkEns;
                    }
                }
            }
        }

        public void SetData(DData data)
        {
            Data = data;
        }

        public virtual void Refresh()
        {

        }

        /// <summary>
        /// 设置渲染队列
        /// </summary>
        public void SetFightCamp(FightCamp fightCamp, int no)
        {
            // Registration changes only when the camp differs, so calling again with the same camp
            // just updates CampNo; passing null unregisters the team.
            if (FightCamp != fightCamp)
            {
                RemoveFightCamp();
                FightCamp = fightCamp;
                FightCamp?.AddTeam(this);
            }
            CampNo = no;
        }

        public void RemoveFightCamp()
        {
            if (FightCamp == null) return;
            FightCamp.RemoveTeam(this);
            FightCamp = null;
            CampNo = 0;
        }

        /// <summary>
        /// 根据机制类型 刷新队伍
        /// </summary>
        protected virtual void RefreshTeam()
        {
            var teamInfo = Data.QueryData("team");
            var slotInfos = teamInfo.QueryDataList("SlotInfos");//槽位信息
            if (slotInfos != null)
            {
                // The sort key puts the slot number in the low bits and the Army and Castle flags
                // above them, so the type flags dominate the key and slot numbers order the
                // entries within each group.
                slotInfos.SortQ(
                (slotDb) =>
                {
                    ulong value = 0;
                    int slot = slotDb.QueryInt("Slot");
                    value.SetSortValueBits(0, 20, slot);
                    int unitId = slotDb.QueryInt("UnitId");
                    var unitConfig = UnitConfigCategory.Instance.Get(unitId);
                    if (unitConfig != null)
                    {
                        value.SetSortValueBits(21, unitConfig.UnitType == UnitType.Army);
                        value.SetSortValueBits(22, unitConfig.UnitType == UnitType.Castle);
                    }
                    return value;
                });

                for (int i = 0, len = slotInfos.Count; i < len; i++)
                {
                    var slotDb = slotInfos[i];
                    int slot = slotDb.QueryInt("Slot");
                    int unitId = slotDb.QueryInt("UnitId");
                    var teamIID = slotDb.QueryLong("IID");
                    var realIID = teamIID;
                    // Reinforcement handling applies only when BattleType is above 0 and the slot
                    // config marks the slot as a reinforcement slot.
                    var isReinforcements = this.BattleType > 0 && UnitSlotConfigCategory.Instance.IsReinforcements(slot);
                    // Entries without an IID get one from BattleField's generator, written back
                    // into the record so later reads of the record see it.
                    if (teamIID <= 0)
                    {
                        teamIID = BattleField.IDGenerater.Get();
                        slotDb.SetLong("IID", teamIID);
                    }
                    // The slot and ID maps are filled before the unit is created and bound, so
                    // lookups by IID during binding, such as GetFloor through GetSlot, find the
                    // slot. A repeated UnitId overwrites the earlier m_ID2Unit entry.
                    m_IID2Slot[teamIID] = slot;
                    m_ID2Unit[unitId] = teamIID;
                    var unitData = UnitData.Create<BattleUnitData>(this, this, slotDb);

                    m_Units[teamIID] = unitData;
                    BindUnit(slot, unitData);
                    // For reinforcements, the record's IID is set back to its stored value after
                    // the unit is created, and a copy of the record is kept as OriginData on the
                    // unit's BattleData, so the generated IID lives only in the team maps.
                    if (isReinforcements)
                    {
                        slotDb.SetLong("IID", realIID);
                        var originData = new DData();
                        originData.Copy(slotDb);
                        unitData.BattleData?.SetOther("OriginData", originData);
                    }
                }
            }
        }

        public virtual List<int> GetSlots()
        {
            return GetTeamInfos()?.QueryIntList("slots");
        }

        public virtual ShapeEns GetCurShapeEns() { return null; }

        public object Get(string key)
        {
            return Data.Query(key);
        }

        public void RefreshRaceBonus()
        {
            // Sums the percent bonuses of every race bonus config that fits this team, divided by
            // 100 (15 becomes 0.15), and writes the totals into attribute group 23; HomeGuard
            // battles get none. The pooled dictionary is released in the finally block on every
            // path, including the return inside the loop.
            if (BattleType == BattleType.HomeGuard)
            {
                return;
            }
            var attrs = Pools.GetDict<string, Fix64>();
            try
            {
                var list = UnitRaceBonusConfigCategory.Instance.GetSuitableId(this);
                for (int i = 0, len = list.Count; i < len; i++)
                {
                    var cfg = list[i];
                    if (cfg == null)
                    {
                        return;
                    }

                    if (!string.IsNullOrEmpty(cfg.AttrType1))
                    {
                        attrs.AddValue(cfg.AttrType1, cfg.Value1 / Fix64.hundred);
                    }
                    if (!string.IsNullOrEmpty(cfg.AttrType2))
                    {
                        attrs.AddValue(cfg.AttrType2, cfg.Value2 / Fix64.hundred);
                    }
                }

                if (attrs.Count > 0)
                {
                    BattleData.Groups.Refresh(23L, (group) =>
                    {
                        foreach (var kv in attrs)
                        {
                            group.SetAttr(kv.Key, kv.Value);
                        }
                    });
                }
            }
            finally
            {
                Pools.Release(attrs);
            }
        }

        /// <summary>
        /// 显示部队战斗力
        /// </summary>
        /// <returns></returns>
        public virtual long GetPower()
        {
            // Army, armor and turret units take their power from UnitPowerConfig by quality; all
            // other units use their own PowerValue.
            long sumPower = 0;
            foreach (var unit in m_Units.Values)
            {
                long power = 0;
                if (unit.IsArmy || unit.IsArmor || unit.IsTurret)
                {
                    power = UnitPowerConfigCategory.Instance.GetPower(unit.UnitId, unit.Quality);
                }
                else
                {
                    power = unit.PowerValue;
                }
                sumPower += power;
            }
            return sumPower;
        }

        public bool IsExerciseTeam()
        {
            // Matches the team name against the names of the Pve and Pvp exercise types.
            return Name == ExerciseType.Pve.ToString() || Name == ExerciseType.Pvp.ToString();
        }

        public bool IsRobot => Data?.QueryBoolean("IsRobot") ?? false;

        public long ActorId => Data?.QueryLong("ActorId") ?? 0;

        public DData GetTeamInfos()
        {
            return Data.QueryData("team");
        }

        public string GetPlayerName()
        {
            var actorId = ActorId;
            return Data?.QueryString("Name", null);
        }

        private bool IsConfigTeam()
        {
            // Non-player teams in tower, race tower, trial, exercise PvP and glory journey battles
            // count as config teams: their icon comes from their heroes and their frame is 0.
            if (IsPlayer)
            {
                return false;
            }
            switch (BattleType)
            {
                case BattleType.Tower:
                case BattleType.RaceTower:
                case BattleType.Trial:
                case BattleType.ExercisePvp:
                case BattleType.GloryJourney:
                    return true;
            }
            return false;
        }

        public int GetPlayerIcon()
        {
            // Config teams use the hero-derived icon; other teams read Icon from Data, and a robot
            // without one gets an icon derived from its ActorId.
            if (IsConfigTeam())
            {
                return GetPlayerIconEx();
            }
            var actorId = ActorId;
            var icon = Data?.QueryInt("Icon", 0) ?? 0;
            if (icon == 0 && IsRobot)
            {
                icon = BattleHelper.GetRobotIcon(actorId);
            }
            return icon;
        }

        public int GetPlayerIconEx()
        {
            // Returns the ModelId of the highest-level hero, keeping the first one on ties, or the
            // default ID when the team has no heroes.
            int leaderFrameId = 12002;
            var array = GetHeroes();
            if (array != null)
            {
                int curLv = 0;
                for (int i = 0; i < array.Length; i++)
                {
                    var castle = GetUnit(array[i]);
                    if (curLv < castle.Level)
                    {
                        curLv = castle.Level;
                        leaderFrameId = castle.ModelId;
                    }
                }
                array.Dispose();
            }
            return leaderFrameId;
        }

        public int GetPlayerFrame()
        {
            if (IsConfigTeam())
            {
                return 0;
            }
            var actorId = ActorId;
            var frame = Data?.QueryInt("Frame", 0) ?? 0;
            // Robots fall back to a frame derived from ActorId only when Data has no Frame key, so
            // an explicit Frame of 0 is kept.
            if (Data != null && !Data.ContainsKey("Frame") && IsRobot)
            {
                frame = BattleHelper.GetRobotFrame(actorId);
            }
            return frame;
        }

        /// <summary>
        /// Compiled in only when GAMEDEBUG is defined; otherwise calls to it are removed, and the
        /// body is empty either way.
        /// </summary>
        [Conditional("GAMEDEBUG")]
        protected void RefreshAttrLog(string tag, bool isStart, int unitId, bool isEnemy = false)
        {
        }

        /// <summary>
        /// The construction path that runs Awake; a TeamData created without it has every
        /// collection left null.
        /// </summary>
        public static K Create<K>(ETModel.Component parent, BaseBattleField battleField, BattleCamp camp = BattleCamp.Player) where K : TeamData, new()
        {
            var teamData = BattleComponent.Create<K>(battleField, parent);
            teamData.Awake(camp);
            return teamData;
        }

        #endregion
    }
}
