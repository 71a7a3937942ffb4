using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The rush theme's prizes: the rows of a Group (the theme config's GroupId), each drawn by Weight and giving its
	/// BonusId1/BonusNum1. Columns guessed from ThemeComponentSystem's caller, no file shows them.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class CastleRushConfigCategory : ACategory<CastleRushConfig>
	{
		public static CastleRushConfigCategory Instance;

		/// <summary>
		/// The rows of a group, by Id.
		/// </summary>
		public List<CastleRushConfig> GetGroup(int group)
		{
			List<CastleRushConfig> list = new List<CastleRushConfig>();
			int[] keys = GetKeys();
			System.Array.Sort(keys);
			foreach (int id in keys)
			{
				if (dict[id].Group == group)
				{
					list.Add(dict[id]);
				}
			}
			return list;
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class CastleRushConfig : IConfig
	{
		protected int m_Group;
		protected int m_Weight;

		// 奖励组（列名为推测）
		public int Group { get { Initialize(); return m_Group; } protected set { m_Group = value; } }
		// 抽中权重（列名为推测）
		public int Weight { get { Initialize(); return m_Weight; } protected set { m_Weight = value; } }

		public CastleRushConfig()
		{
			m_HasBonus = true;
		}

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Group = QueryInt("Group");
			Weight = QueryInt("Weight");
			return base.Initialize();
		}
	}
}
