using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The legion war points by star (PointId, Star): the percents the defending enemy gets, the score
	/// taking it gives and its rewards (the bonus columns).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class LegionWarStarConfigCategory : ACategory<LegionWarStarConfig>
	{
		public static LegionWarStarConfigCategory Instance;

		protected Dictionary<(int, int), LegionWarStarConfig> m_Stars;

		/// <summary>
		/// The row of a war point at a star (0 for the point's base row), or null.
		/// </summary>
		public LegionWarStarConfig GetConfig(int pointId, int star)
		{
			return m_Stars.TryGetValue((pointId, star), out var config) ? config : null;
		}

		public override void EndInit()
		{
			base.EndInit();
			m_Stars = new Dictionary<(int, int), LegionWarStarConfig>();
			foreach (var config in dict.Values)
			{
				m_Stars[(config.PointId, config.Star)] = config;
			}
			Instance = this;
		}
	}

	public class LegionWarStarConfig : IConfig
	{
		protected int m_PointId;
		protected int m_Star;
		protected int m_Score;
		protected Fix64 m_Atk;
		protected Fix64 m_Hp;
		protected Fix64 m_Def;
		protected Fix64 m_Res;

		public int PointId { get { Initialize(); return m_PointId; } protected set { m_PointId = value; } }
		public int Star { get { Initialize(); return m_Star; } protected set { m_Star = value; } }
		public int Score { get { Initialize(); return m_Score; } protected set { m_Score = value; } }
		// 百分比，负值为降低
		public Fix64 Atk { get { Initialize(); return m_Atk; } protected set { m_Atk = value; } }
		public Fix64 Hp { get { Initialize(); return m_Hp; } protected set { m_Hp = value; } }
		public Fix64 Def { get { Initialize(); return m_Def; } protected set { m_Def = value; } }
		public Fix64 Res { get { Initialize(); return m_Res; } protected set { m_Res = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			PointId = QueryInt("PointId");
			Star = QueryInt("Star");
			Score = QueryInt("Score");
			Atk = QueryFix64("Atk");
			Hp = QueryFix64("Hp");
			Def = QueryFix64("Def");
			Res = QueryFix64("Res");
			return base.Initialize();
		}
	}
}
