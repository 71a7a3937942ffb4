using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// Who fights whom in a battle: each unit's enemies by distance, the enemy it fights (the one
    /// it is forced to, else the nearest its buffs prefer, else the nearest), who attacks it, and
    /// the hit of one unit on another (Attack).
    /// </summary>
    public class FightComponent : BattleComponent
    {
        private Dictionary<long, FightDistance> m_Distances;

        protected override void OnAwake()
        {
            m_Distances = new Dictionary<long, FightDistance>();
        }

        protected override void OnDisposed()
        {
            m_Distances = null;
            base.OnDisposed();
        }

        /// <summary> the unit's view of the fight, null when the unit is not in the battle </summary>
        public FightDistance GetFightDistance(long unitId)
        {
            if (m_Distances.TryGetValue(unitId, out FightDistance distance))
                return distance;
            if (BattleField.GetUnit(unitId, false) == null)
                return null;
            distance = new FightDistance { UnitId = unitId };
            m_Distances.Add(unitId, distance);
            return distance;
        }

        private bool CanFight(SubUnit unit, SubUnit target)
        {
            return target != null && !target.IsDie && !target.CantSelected && unit.CheckCampEnable(target);
        }

        /// <summary>
        /// The unit's enemies anew: the live, selectable units of its enemy camp on every site.
        /// </summary>
        private FightDistance RefreshInfos(SubUnit unit)
        {
            FightDistance distance = GetFightDistance(unit.Id);
            if (distance == null)
                return null;
            distance.FightInfos.Clear();
            Dictionary<int, LongArray> sites = BattleField.BattleUnit.GetUnitsByCamp(unit.EnemyCamp);
            foreach (int site in BattleUnitComponent.UnitSites)
            {
                LongArray units = sites[site];
                for (int i = 0; i < units.Count; i++)
                {
                    SubUnit target = BattleField.GetUnit(units[i], false);
                    if (!CanFight(unit, target))
                        continue;
                    distance.FightInfos[target.Id] = new FightInfo { UnitId = target.Id, Distance = (target.Position - unit.Position).magnitude2 };
                }
            }
            return distance;
        }

        /// <summary>
        /// The enemies the unit can fight, nearest first; hand the list back with ReleaseFightInfos.
        /// </summary>
        public List<long> GetFightInfos(long unitId)
        {
            SubUnit unit = BattleField.GetUnit(unitId, false);
            FightDistance distance = unit == null ? null : RefreshInfos(unit);
            return distance == null ? new List<long>() : distance.GetFightKeys();
        }

        public void ReleaseFightInfos(long unitId)
        {
            if (m_Distances.TryGetValue(unitId, out FightDistance distance))
                distance.ReleaseInfos();
        }

        /// <summary>
        /// Chooses the unit's enemy: its forced target while it can be fought, else the nearest one
        /// every preferring check accepts, else the nearest.
        /// </summary>
        public void FindEnemy(SubUnit unit)
        {
            FightDistance distance = RefreshInfos(unit);
            if (distance == null)
                return;
            long enemyId = 0;
            if (distance.ForceTargetId > 0 && CanFight(unit, BattleField.GetUnit(distance.ForceTargetId, false)))
            {
                enemyId = distance.ForceTargetId;
            }
            else
            {
                List<long> keys = distance.GetFightKeys();
                foreach (long id in keys)
                {
                    bool preferred = true;
                    foreach (Func<long, bool> check in distance.Checks.Values)
                    {
                        if (!check(id))
                        {
                            preferred = false;
                            break;
                        }
                    }
                    if (preferred)
                    {
                        enemyId = id;
                        break;
                    }
                }
                if (enemyId == 0 && keys.Count > 0)
                    enemyId = keys[0];
                distance.ReleaseInfos();
            }
            distance.EnemyId = enemyId;
        }

        /// <summary>
        /// The unit keeps its enemy while it can be fought and no forced target calls it away;
        /// otherwise it chooses again.
        /// </summary>
        public void UpdateSelfTarget(SubUnit unit)
        {
            FightDistance distance = GetFightDistance(unit.Id);
            if (distance == null)
                return;
            bool keep = distance.EnemyId > 0 && CanFight(unit, BattleField.GetUnit(distance.EnemyId, false))
                && (distance.ForceTargetId <= 0 || distance.ForceTargetId == distance.EnemyId);
            if (!keep)
                FindEnemy(unit);
        }

        /// <summary>
        /// The enemy the unit fights (0: none); with find, a unit whose enemy is gone chooses again.
        /// </summary>
        public long GetEnemyUnitId(long unitId, bool find = true)
        {
            SubUnit unit = BattleField.GetUnit(unitId, false);
            FightDistance distance = unit == null ? null : GetFightDistance(unitId);
            if (distance == null)
                return 0;
            if (find && !CanFight(unit, BattleField.GetUnit(distance.EnemyId, false)))
                FindEnemy(unit);
            return distance.EnemyId;
        }

        public SubUnit GetEnemyUnit(long unitId, bool find = true)
        {
            long enemyId = GetEnemyUnitId(unitId, find);
            return enemyId > 0 ? BattleField.GetUnit(enemyId, false) : null;
        }

        /// <summary> the unit's attack is now on its enemy (who counts it among its attackers) </summary>
        public void UpdateCurAttack(SubUnit unit)
        {
            FightDistance distance = GetFightDistance(unit.Id);
            if (distance == null)
                return;
            foreach (FightDistance other in m_Distances.Values)
            {
                if (other.UnitId != distance.EnemyId)
                    other.RemoveAttacked(unit.Id);
            }
            if (distance.EnemyId > 0)
                GetFightDistance(distance.EnemyId)?.AddAttacked(unit.Id);
        }

        /// <summary>
        /// Forces the unit to fight targetId (isForce), or ends the forcing; it chooses its enemy again.
        /// </summary>
        public void ForceUpdateUnitEnemy(SubUnit unit, long targetId, bool isForce = true)
        {
            FightDistance distance = GetFightDistance(unit.Id);
            if (distance == null)
                return;
            distance.ForceTargetId = isForce ? targetId : 0;
            FindEnemy(unit);
        }

        public long GetUnitForceTarget(SubUnit unit)
        {
            return GetFightDistance(unit.Id)?.ForceTargetId ?? 0;
        }

        /// <summary>
        /// Adds (isAdd) or removes the buff's check of the enemies the unit prefers, and chooses again.
        /// </summary>
        public void UpdateUnitCheck(SubUnit unit, bool isAdd, long buffId, Func<long, bool> check)
        {
            FightDistance distance = GetFightDistance(unit.Id);
            if (distance == null)
                return;
            if (isAdd)
                distance.Checks[buffId] = check;
            else
                distance.Checks.Remove(buffId);
            FindEnemy(unit);
        }

        /// <summary>
        /// One unit hits another: crit and damage from the attacker, taken by the defender. A
        /// damage type of 0 is the attacker's normal attack.
        /// </summary>
        public int Attack(long atkId, long defId, Fix64 atkPercent, bool isMelee, long damageType, int attr, bool isBounce = false)
        {
            SubUnit atker = BattleField.GetUnit(atkId, false);
            SubUnit defer = BattleField.GetUnit(defId, false);
            if (atker == null || atker.IsDie || defer == null || defer.IsDie)
                return 0;
            if (damageType <= 0)
                damageType = DamageType.TypeNormal;
            bool isCrit = atker.GetIsCrit(defId, damageType);
            int damage = atker.GetDamage(defId, atkPercent, isCrit, damageType);
            return defer.Damage(damage, isCrit, atkId, damageType, attr);
        }
    }
}
