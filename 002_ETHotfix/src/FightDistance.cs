using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// One unit's view of the fight (FightComponent): the enemies it can fight by distance
    /// (FightInfos), the enemy it fights (EnemyId), one it is forced to fight (ForceTargetId), the
    /// units that attack it, and the checks buffs add for the enemies it prefers.
    /// </summary>
    public class FightDistance
    {
        public long UnitId;
        public long EnemyId;
        public long ForceTargetId;
        public Dictionary<long, FightInfo> FightInfos = new Dictionary<long, FightInfo>();
        /// <summary> the preferred-enemy checks, by the buff that adds them </summary>
        public Dictionary<long, Func<long, bool>> Checks = new Dictionary<long, Func<long, bool>>();

        private readonly List<long> m_Keys = new List<long>();
        private readonly List<long> m_Attacked = new List<long>();

        /// <summary>
        /// The enemies nearest first (ties by id); the list is lent until ReleaseInfos.
        /// </summary>
        public List<long> GetFightKeys()
        {
            m_Keys.Clear();
            m_Keys.AddRange(FightInfos.Keys);
            m_Keys.Sort((a, b) =>
            {
                int compare = FightInfos[a].Distance.CompareTo(FightInfos[b].Distance);
                return compare != 0 ? compare : a.CompareTo(b);
            });
            return m_Keys;
        }

        public void ReleaseInfos()
        {
            m_Keys.Clear();
        }

        /// <summary> the units whose attack is on this unit </summary>
        public List<long> GetAllAttackedList() => m_Attacked;

        public void AddAttacked(long id)
        {
            if (!m_Attacked.Contains(id))
                m_Attacked.Add(id);
        }

        public void RemoveAttacked(long id) => m_Attacked.Remove(id);
    }
}
