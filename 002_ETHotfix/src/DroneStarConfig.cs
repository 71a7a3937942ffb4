using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.Config)]
	public class DroneStarConfigCategory : ACategory<DroneStarConfig>
	{
		public static DroneStarConfigCategory Instance;

		private readonly Dictionary<int, List<DroneStarConfig>> m_Drones = new Dictionary<int, List<DroneStarConfig>>();

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}

		protected override void OnInitialized()
		{
			base.OnInitialized();
			m_Drones.Clear();
			foreach (DroneStarConfig config in dict.Values)
			{
				if (!m_Drones.TryGetValue(config.DroneId, out List<DroneStarConfig> stars))
				{
					stars = new List<DroneStarConfig>();
					m_Drones.Add(config.DroneId, stars);
				}
				stars.Add(config);
			}
		}

		/// <summary>
		/// The star rows of a drone (empty for a drone without stars).
		/// </summary>
		public List<DroneStarConfig> GetConfigs(int droneId)
		{
			return m_Drones.TryGetValue(droneId, out List<DroneStarConfig> stars) ? stars : new List<DroneStarConfig>();
		}

		/// <summary>
		/// The row of a drone's star level, or null.
		/// </summary>
		public DroneStarConfig GetConfig(int droneId, int level)
		{
			return GetConfigs(droneId).Find(c => c.Level == level);
		}

		/// <summary>
		/// A drone's highest star level (0 without stars).
		/// </summary>
		public int GetMaxLevel(int droneId)
		{
			int max = 0;
			foreach (DroneStarConfig config in GetConfigs(droneId))
			{
				if (config.Level > max)
					max = config.Level;
			}
			return max;
		}
	}

	/// <summary>
	/// One star level of a drone: the total score and cost it needs, the skill it gives, and the
	/// stats and score it adds for itself and each higher star.
	/// </summary>
	public class DroneStarConfig : IConfig
	{
		protected int m_DroneId;
		protected int m_Level;
		protected int m_NeedScore;
		protected int m_Cost;
		protected int m_Skill;
		protected int m_Score;
		protected Fix64 m_Atk;
		protected Fix64 m_Hp;
		protected Fix64 m_Def;
		protected Fix64 m_Res;

		// 无人机 Id（列名为推测）
		public int DroneId { get { Initialize(); return m_DroneId; } protected set { m_DroneId = value; } }
		public int Level { get { Initialize(); return m_Level; } protected set { m_Level = value; } }
		public int NeedScore { get { Initialize(); return m_NeedScore; } protected set { m_NeedScore = value; } }
		// 升星消耗（道具 1182）
		public int Cost { get { Initialize(); return m_Cost; } protected set { m_Cost = value; } }
		public int Skill { get { Initialize(); return m_Skill; } protected set { m_Skill = value; } }
		public int Score { get { Initialize(); return m_Score; } protected set { m_Score = value; } }
		public Fix64 Atk { get { Initialize(); return m_Atk; } protected set { m_Atk = value; } }
		public Fix64 Hp { get { Initialize(); return m_Hp; } protected set { m_Hp = value; } }
		public Fix64 Def { get { Initialize(); return m_Def; } protected set { m_Def = value; } }
		public Fix64 Res { get { Initialize(); return m_Res; } protected set { m_Res = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			DroneId = QueryInt("DroneId");
			Level = QueryInt("Level");
			NeedScore = QueryInt("NeedScore");
			Cost = QueryInt("Cost");
			Skill = QueryInt("Skill");
			Score = QueryInt("Score");
			Atk = QueryFix64("Atk");
			Hp = QueryFix64("Hp");
			Def = QueryFix64("Def");
			Res = QueryFix64("Res");
			return base.Initialize();
		}
	}
}
