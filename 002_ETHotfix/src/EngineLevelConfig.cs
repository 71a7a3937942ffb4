using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The castle engine (堡垒引擎) levels, the row's Id being the level: the amulets reaching it costs,
	/// the hero attributes it adds and the crystals it rewards once.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class EngineLevelConfigCategory : ACategory<EngineLevelConfig>
	{
		public static EngineLevelConfigCategory Instance;

		/// <summary>
		/// The crystals each level rewards, for the levels that reward any.
		/// </summary>
		public Dictionary<int, int> CrystalReward { get; } = new Dictionary<int, int>();

		protected override void OnInitialized()
		{
			base.OnInitialized();
			CrystalReward.Clear();
			foreach (EngineLevelConfig config in dict.Values)
			{
				if (config.Crystal > 0)
					CrystalReward[config.Id] = config.Crystal;
			}
		}

		/// <summary>
		/// The row of the level after lv (what raising the engine from lv costs), or null at the
		/// last level.
		/// </summary>
		public EngineLevelConfig GetUpConfig(int lv)
		{
			return Get(lv + 1);
		}

		/// <summary>
		/// The hero hp, attack, intelligence, defence and resistance a level adds (zeros for an
		/// unknown level).
		/// </summary>
		public (Fix64, Fix64, Fix64, Fix64, Fix64) GetAddition(int lv)
		{
			var config = Get(lv);
			if (config == null)
				return (Fix64.Zero, Fix64.Zero, Fix64.Zero, Fix64.Zero, Fix64.Zero);
			return (config.Hp, config.Atn, config.Int, config.Def, config.Res);
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class EngineLevelConfig : IConfig
	{
		protected int m_Cost;
		protected int m_Crystal;
		protected Fix64 m_Hp;
		protected Fix64 m_Atn;
		protected Fix64 m_Int;
		protected Fix64 m_Def;
		protected Fix64 m_Res;

		// 升到该级消耗的引擎护符
		public int Cost { get { Initialize(); return m_Cost; } protected set { m_Cost = value; } }
		// 达到该级可领的晶体（列名为推测）
		public int Crystal { get { Initialize(); return m_Crystal; } protected set { m_Crystal = value; } }
		// 该级的英雄属性加成（列名为推测）
		public Fix64 Hp { get { Initialize(); return m_Hp; } protected set { m_Hp = value; } }
		public Fix64 Atn { get { Initialize(); return m_Atn; } protected set { m_Atn = value; } }
		public Fix64 Int { get { Initialize(); return m_Int; } protected set { m_Int = value; } }
		public Fix64 Def { get { Initialize(); return m_Def; } protected set { m_Def = value; } }
		public Fix64 Res { get { Initialize(); return m_Res; } protected set { m_Res = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Cost = QueryInt("Cost");
			Crystal = QueryInt("Crystal");
			Hp = QueryFix64("Hp");
			Atn = QueryFix64("Atn");
			Int = QueryFix64("Int");
			Def = QueryFix64("Def");
			Res = QueryFix64("Res");
			return base.Initialize();
		}
	}
}
