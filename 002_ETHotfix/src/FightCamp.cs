using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// One side of a battle: its teams (each with its number in the camp, 1 being the main team)
    /// and the stored team configs of its later waves (the first config added is wave 2). Its
    /// health and power are its teams' totals.
    /// </summary>
    public class FightCamp : BattleComponent
    {
        private readonly List<TeamData> m_Teams = new List<TeamData>();
        private readonly List<DData> m_WaveTeamDbs = new List<DData>();

        public BattleCamp Camp { get; private set; }

        public int TeamCount => m_Teams.Count;

        public static FightCamp Create(Component parent, BaseBattleField battleField, BattleCamp camp)
        {
            FightCamp fightCamp = Create<FightCamp>(battleField, parent);
            fightCamp.Camp = camp;
            return fightCamp;
        }

        public void AddTeam(TeamData team)
        {
            if (team != null && !m_Teams.Contains(team))
            {
                m_Teams.Add(team);
            }
        }

        public void RemoveTeam(TeamData team)
        {
            m_Teams.Remove(team);
        }

        public List<TeamData> GetTeamList()
        {
            return m_Teams;
        }

        /// <summary>
        /// The team with that number in the camp, or null.
        /// </summary>
        public TeamData GetTeam(int campNo)
        {
            for (int i = 0; i < m_Teams.Count; i++)
            {
                if (m_Teams[i] != null && m_Teams[i].CampNo == campNo)
                {
                    return m_Teams[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Orders the teams by their number in the camp.
        /// </summary>
        public void SortTeam()
        {
            m_Teams.Sort((a, b) => a.CampNo.CompareTo(b.CampNo));
        }

        public void ClearTeams()
        {
            m_Teams.Clear();
            m_WaveTeamDbs.Clear();
        }

        public void AddTeamDb(DData data)
        {
            m_WaveTeamDbs.Add(data);
        }

        /// <summary>
        /// The stored config of a later wave (2 and up), or null.
        /// </summary>
        public DData GetTeamDb(int wave)
        {
            int index = wave - 2;
            return index >= 0 && index < m_WaveTeamDbs.Count ? m_WaveTeamDbs[index] : null;
        }

        public List<DData> GetWaveTeamDbList()
        {
            return m_WaveTeamDbs;
        }

        public (long, long) GetHp()
        {
            long hp = 0, maxHp = 0;
            for (int i = 0; i < m_Teams.Count; i++)
            {
                if (m_Teams[i] == null) continue;
                (long teamHp, long teamMaxHp) = m_Teams[i].GetHp();
                hp += teamHp;
                maxHp += teamMaxHp;
            }
            return (hp, maxHp);
        }

        public long GetPower()
        {
            long power = 0;
            for (int i = 0; i < m_Teams.Count; i++)
            {
                power += m_Teams[i]?.GetPower() ?? 0;
            }
            return power;
        }

        protected override void OnDisposed()
        {
            m_Teams.Clear();
            m_WaveTeamDbs.Clear();
            base.OnDisposed();
        }
    }
}
