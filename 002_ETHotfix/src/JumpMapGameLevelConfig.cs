using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The levels of the jump map game theme by level type (Type, 1 to 3), in Id order, with each
	/// level's rewards (column name Type guessed).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class JumpMapGameLevelConfigCategory : ACategory<JumpMapGameLevelConfig>
	{
		public static JumpMapGameLevelConfigCategory Instance;

		protected Dictionary<int, List<JumpMapGameLevelConfig>> m_Types = new Dictionary<int, List<JumpMapGameLevelConfig>>();

		protected override void OnInitialized()
		{
			base.OnInitialized();
			m_Types = new Dictionary<int, List<JumpMapGameLevelConfig>>();
			int[] keys = GetKeys();
			System.Array.Sort(keys);
			foreach (int id in keys)
			{
				var config = dict[id];
				if (!m_Types.TryGetValue(config.Type, out var configs))
				{
					configs = new List<JumpMapGameLevelConfig>();
					m_Types.Add(config.Type, configs);
				}
				configs.Add(config);
			}
		}

		/// <summary>
		/// The levels of a type in Id order, null for a type no row has.
		/// </summary>
		public List<JumpMapGameLevelConfig> GetConfigs(int type)
		{
			Initialize();
			return m_Types.TryGetValue(type, out var configs) ? configs : null;
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class JumpMapGameLevelConfig : IConfig
	{
		protected int m_Type;

		public int Type { get { Initialize(); return m_Type; } protected set { m_Type = value; } }

		protected int m_Score;

		/// <summary>
		/// The score that reaches the level (column name Score guessed, as MergeBigWatermelonLevelConfig's).
		/// </summary>
		public int Score { get { Initialize(); return m_Score; } protected set { m_Score = value; } }

		public JumpMapGameLevelConfig()
		{
			m_HasBonus = true;
		}

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Type = QueryInt("Type");
			Score = QueryInt("Score");
			return base.Initialize();
		}
	}
}
