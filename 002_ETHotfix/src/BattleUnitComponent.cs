using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The units of a battle: each live unit by id, the live ones of each camp by site (UnitSites:
    /// land, air, mid, right), the dead ones waiting (DieUnitArray), the arrows flying, and the
    /// units turned to the other side for a time (mutiny).
    /// </summary>
    public class BattleUnitComponent : BattleComponent
    {
        /// <summary>
        /// the sites units stand on (BattleSite), and site 0: a unit whose config names no site, which
        /// UnitHelper's SkillSite_ lookups read with the land and the air sites
        /// </summary>
        public static readonly int[] UnitSites = { 0, (int)BattleSite.Land, (int)BattleSite.Air, (int)BattleSite.Mid, (int)BattleSite.Right };

        private Dictionary<long, SubUnit> m_Units;
        private Dictionary<BattleCamp, Dictionary<int, LongArray>> m_CampUnits;
        private Dictionary<long, Fix64> m_MutinyTimes;
        private Dictionary<long, ArrowUnit> m_Arrows;
        private Dictionary<long, UnitData> m_UnitDatas;

        /// <summary> the ids of the dead units </summary>
        public LongArray DieUnitArray { get; private set; }

        /// <summary> the player's castle </summary>
        public SubUnit Castle => BattleField.PlayerTeam?.Castle?.SubUnit;

        protected override void OnAwake()
        {
            m_Units = new Dictionary<long, SubUnit>();
            m_CampUnits = new Dictionary<BattleCamp, Dictionary<int, LongArray>>();
            m_MutinyTimes = new Dictionary<long, Fix64>();
            m_Arrows = new Dictionary<long, ArrowUnit>();
            m_UnitDatas = new Dictionary<long, UnitData>();
            DieUnitArray = LongArray.Create();
        }

        protected override void OnDisposed()
        {
            ClearUnits();
            DieUnitArray?.Dispose();
            DieUnitArray = null;
            m_CampAllUnits?.Dispose();
            m_CampAllUnits = null;
            base.OnDisposed();
        }

        public SubUnit Get(long id, bool assert = true)
        {
            if (m_Units.TryGetValue(id, out SubUnit unit))
                return unit;
            if (assert)
                Log.Error($"battle unit {id} not found");
            return null;
        }

        /// <summary>
        /// Whether the enemy camp has a live unit. Once the battle has brought in all its enemies
        /// (IsLoadDone, checked again at each death) and none is left, it is won (a guess: no file
        /// shows where a level whose enemies have no castle ends); with isLog, that is logged.
        /// </summary>
        public bool CheckEnemy(bool isLog)
        {
            foreach (LongArray units in GetUnitsByCamp(BattleCamp.Enemy).Values)
            {
                if (units.Length > 0)
                    return true;
            }
            if (BattleField.IsLoadDone && BattleField.InBattle)
            {
                if (isLog)
                    Log.Info($"battle {BattleField.BattleType}: no enemy left once loaded, won");
                BattleField.MsgManager.Publish("BattleOverEvent", true, false);
            }
            return false;
        }

        public List<SubUnit> GetAll()
        {
            return new List<SubUnit>(m_Units.Values);
        }

        /// <summary> the live units of the camp by site (every site has its list) </summary>
        public Dictionary<int, LongArray> GetUnitsByCamp(BattleCamp camp)
        {
            if (!m_CampUnits.TryGetValue(camp, out Dictionary<int, LongArray> sites))
            {
                sites = new Dictionary<int, LongArray>();
                foreach (int site in UnitSites)
                    sites.Add(site, LongArray.Create());
                m_CampUnits.Add(camp, sites);
            }
            return sites;
        }

        public Dictionary<int, LongArray> GetUnitsByCamp(int camp) => GetUnitsByCamp((BattleCamp)camp);

        private LongArray m_CampAllUnits;

        /// <summary>
        /// Every unit of the camp on any site, unsorted and unchecked (the caller checks each), in
        /// one list the next call fills again.
        /// </summary>
        public LongArray GetInvalidUnitsByCamp(BattleCamp camp)
        {
            m_CampAllUnits ??= LongArray.Create();
            m_CampAllUnits.Clear();
            foreach (LongArray units in GetUnitsByCamp(camp).Values)
                m_CampAllUnits.AddRange(units, true);
            return m_CampAllUnits;
        }

        public LongArray GetSiteUnitsByCamp(BattleCamp camp, int site)
        {
            return GetUnitsByCamp(camp).TryGetValue(site, out LongArray units) ? units : LongArray.Create();
        }

        /// <summary> the battle's unit data by id (a BattleUnitData adds itself when made) </summary>
        public void AddUnitData(UnitData unitData) => m_UnitDatas[unitData.Id] = unitData;

        public void RemoveUnitData(long id) => m_UnitDatas.Remove(id);

        public UnitData GetUnitData(long id) => m_UnitDatas.TryGetValue(id, out UnitData unitData) ? unitData : null;

        /// <summary>
        /// A unit's data for the team: of the unit at the level (a new battle id), or, without a
        /// unit id, an empty one the caller fills.
        /// </summary>
        public UnitData CreateUnitData(TeamData team, int unitId = 0, int level = 0, int levelStep = 0)
        {
            if (unitId <= 0)
                return UnitData.Create<BattleUnitData>(team, team);
            DData data = new DData("IID", BattleField.IDGenerater.Get(), "UnitId", unitId, "Level", level, "LevelStep", levelStep);
            return UnitData.Create<BattleUnitData>(team, team, data);
        }

        /// <summary> an enemy's data, in the enemy team </summary>
        public BattleUnitData CreateEnemyUnitData(int unitId, int level, int levelStep = 0)
        {
            return CreateUnitData(BattleField.EnemyTeam, unitId, level, levelStep) as BattleUnitData;
        }

        /// <summary>
        /// An enemy comes in at the door of its direction (BaseBattleField.GetDoorPos), offsetX
        /// further along, on the row of its site.
        /// </summary>
        public SubUnit LoadEnemy(int row, UnitData unitData, LevelBirthDirect direct = LevelBirthDirect.None, Fix64 offsetX = default)
        {
            Fix3 pos = BattleField.GetDoorPos(direct);
            pos.x += offsetX;
            pos.y = SingleComponent<MapComponent>.Instance.GetLoadY(row, unitData.IsLand, BattleField);
            return UnitFactory.Create<SubUnit>(BattleField, unitData, unitData.RefData.UnitType, pos);
        }

        /// <summary> a summoned unit's data, in its master's team </summary>
        public UnitData CreateSummon(TeamData team, int summonId, int level)
        {
            return CreateUnitData(team, summonId, level);
        }

        /// <summary>
        /// The ids of the camp's units a skill of that site reaches from fromUnit (UnitHelper's
        /// SkillSite_ method of the site) and the site names (SkillHelper.IsSatisfySite: no invincible
        /// castle, turret or army for All, Land or Air), the dead too with containDead; the caller
        /// owns the array.
        /// </summary>
        public LongArray GetUnitBySkillSite(BattleCamp camp, SkillSite site, SubUnit fromUnit, bool containDead = false)
        {
            LongArray units = LongArray.Create();
            if (fromUnit != null)
            {
                SingleComponent<UnitHelper>.Instance.InvokeSkillSite(site, units, (int)BattleField.BattleType, (int)camp, fromUnit, containDead);
                units.Filter(id => SingleComponent<SkillHelper>.Instance.IsSatisfySite(fromUnit, site, BattleField.GetUnit(id)));
            }
            return units;
        }

        /// <summary> the id of the unit of the array with the highest attack of the kind (0: none alive) </summary>
        public long GetStrongestUnit(LongArray units, BuffData buffData, AtkType atkType)
        {
            long strongest = 0;
            Fix64 best = Fix64.zero;
            for (int i = 0; i < units.Length; i++)
            {
                SubUnit unit = Get(units[i], false);
                if (unit == null || unit.IsDie)
                    continue;
                Fix64 attack = unit.GetRealAttack(atkType);
                if (strongest == 0 || attack > best)
                {
                    strongest = unit.Id;
                    best = attack;
                }
            }
            return strongest;
        }

        /// <summary>
        /// A unit joins the battle (again, after a relive): it stands on its site in its camp.
        /// </summary>
        public void AddBattleUnit(SubUnit unit)
        {
            m_Units[unit.Id] = unit;
            DieUnitArray.Remove(unit.Id);
            RemoveFromSites(unit.Id);
            LongArray units = GetSiteUnitsByCamp(unit.BattleCamp, unit.UnitData.Site);
            if (!units.Contains(unit.Id))
                units.Add(unit.Id);
        }

        /// <summary>
        /// A unit leaves its site: when it dies it waits among the dead (it may be relived), and the
        /// battle may be won (CheckEnemy); when it is disposed it is gone.
        /// </summary>
        public void RemoveBattleUnit(long id, bool isDispose = true)
        {
            RemoveFromSites(id);
            m_MutinyTimes.Remove(id);
            if (isDispose)
            {
                m_Units.Remove(id);
                DieUnitArray.Remove(id);
            }
            else
            {
                if (!DieUnitArray.Contains(id))
                    DieUnitArray.Add(id);
                // A castle's hp is its guards': once its team has lost (TeamData.IsLose) it falls
                // (CastleComponent's CastleDie; a guess: no file shows what publishes it).
                SubUnit castle = Get(id, false)?.TeamData?.Castle?.SubUnit;
                if (castle != null && castle.Id != id && !castle.IsDie && castle.TeamData.IsLose())
                    BattleField.MsgManager.Publish("CastleDie", castle.Id);
                CheckEnemy(false);
            }
        }

        private void RemoveFromSites(long id)
        {
            foreach (Dictionary<int, LongArray> sites in m_CampUnits.Values)
            {
                foreach (LongArray units in sites.Values)
                    units.Remove(id);
            }
        }

        /// <summary> a unit moves to another site of its camp </summary>
        public void ChangeSite(SubUnit unit, BattleSite site) => ChangeSite(unit, (int)site);

        public void ChangeSite(SubUnit unit, int site)
        {
            if (unit == null)
                return;
            unit.UnitData.Site = site;
            if (unit.IsDie)
                return;
            RemoveFromSites(unit.Id);
            GetSiteUnitsByCamp(unit.BattleCamp, site).Add(unit.Id);
        }

        /// <summary> the dead list keeps only the units still dead </summary>
        public void RefreshDieUnits()
        {
            DieUnitArray.Filter(id => m_Units.TryGetValue(id, out SubUnit unit) && unit.IsDie);
        }

        public void RemoveDieUnits(long id)
        {
            DieUnitArray.Remove(id);
            m_Units.Remove(id);
        }

        /// <summary>
        /// When the unit's turn to the other side ends (battle time); a time of 0 or less ends it.
        /// </summary>
        public Fix64 GetMutinyTime(long id)
        {
            return m_MutinyTimes.TryGetValue(id, out Fix64 time) ? time : Fix64.zero;
        }

        /// <summary>
        /// Turns the unit for lastTime seconds under fromId (its MutinyID); a lastTime of 0 or less
        /// ends the turn and runs the unit's MutinyOverAction.
        /// </summary>
        public void SetMutinyUnit(long id, Fix64 lastTime, long fromId)
        {
            SubUnit unit = Get(id, false);
            if (lastTime > Fix64.zero)
            {
                m_MutinyTimes[id] = (Fix64)BattleField.FrameTimer.FixedTime + lastTime;
                if (unit != null)
                    unit.UnitData.MutinyID = fromId;
                return;
            }
            bool wasTurned = GetMutinyTime(id) > Fix64.zero;
            m_MutinyTimes[id] = lastTime;
            if (unit == null)
                return;
            unit.UnitData.MutinyID = 0;
            if (wasTurned)
            {
                System.Action over = unit.UnitData.MutinyOverAction;
                unit.UnitData.MutinyOverAction = null;
                over?.Invoke();
            }
        }

        public void AddArrow(ArrowUnit arrow)
        {
            m_Arrows[arrow.Id] = arrow;
        }

        public void RemoveArrow(long id)
        {
            if (m_Arrows.Remove(id, out ArrowUnit arrow))
                arrow.Dispose();
        }

        public void ClearArrows()
        {
            foreach (ArrowUnit arrow in new List<ArrowUnit>(m_Arrows.Values))
                arrow.Dispose();
            m_Arrows.Clear();
        }

        /// <summary> the battle's units are gone (their owners dispose them) </summary>
        public void ClearUnits()
        {
            ClearArrows();
            m_Units?.Clear();
            m_UnitDatas?.Clear();
            foreach (Dictionary<int, LongArray> sites in m_CampUnits.Values)
            {
                foreach (LongArray units in sites.Values)
                    units.Clear();
            }
            DieUnitArray?.Clear();
            m_MutinyTimes?.Clear();
        }
    }
}
