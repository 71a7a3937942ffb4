using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The gold wheel's slots: the rows of a Group (one wheel) and Pool, each at an Index on the wheel; the big rewards
	/// (IsBigReward) are the targets a player selects. Columns guessed from ThemeComponentSystem's callers, no file shows them.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class ThemeWheelDrawConfigCategory : ACategory<ThemeWheelDrawConfig>
	{
		public static ThemeWheelDrawConfigCategory Instance;

		/// <summary>
		/// The rows of a wheel and pool that are no big reward, by Index.
		/// </summary>
		public List<ThemeWheelDrawConfig> GetNormalRewards(int group, int pool)
		{
			List<ThemeWheelDrawConfig> list = new List<ThemeWheelDrawConfig>();
			foreach (ThemeWheelDrawConfig config in dict.Values)
			{
				if (config.Group == group && config.Pool == pool && !config.IsBigReward)
				{
					list.Add(config);
				}
			}
			list.Sort((a, b) => a.Index.CompareTo(b.Index));
			return list;
		}

		/// <summary>
		/// The row of a wheel and pool at index; null when there is none.
		/// </summary>
		public ThemeWheelDrawConfig GetPoolReward(int group, int index, int pool)
		{
			foreach (ThemeWheelDrawConfig config in dict.Values)
			{
				if (config.Group == group && config.Pool == pool && config.Index == index)
				{
					return config;
				}
			}
			return null;
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class ThemeWheelDrawConfig : IConfig
	{
		protected int m_Group;
		protected int m_Pool;
		protected int m_Index;
		protected int m_Type;
		protected bool m_IsBigReward;
		protected int m_ClassId;
		protected int m_Amount;
		protected int m_Weight;

		// 转盘组（列名为推测）
		public int Group { get { Initialize(); return m_Group; } protected set { m_Group = value; } }
		// 奖池（列名为推测）
		public int Pool { get { Initialize(); return m_Pool; } protected set { m_Pool = value; } }
		// 转盘上的位置（列名为推测）
		public int Index { get { Initialize(); return m_Index; } protected set { m_Index = value; } }
		// 转盘类型, 幸运值按它记（列名为推测）
		public int Type { get { Initialize(); return m_Type; } protected set { m_Type = value; } }
		// 是否大奖（列名为推测）
		public bool IsBigReward { get { Initialize(); return m_IsBigReward; } protected set { m_IsBigReward = value; } }
		// 奖励道具与数量（列名为推测）
		public int ClassId { get { Initialize(); return m_ClassId; } protected set { m_ClassId = value; } }
		public int Amount { get { Initialize(); return m_Amount; } protected set { m_Amount = value; } }
		// 抽中权重（列名为推测）
		public int Weight { get { Initialize(); return m_Weight; } protected set { m_Weight = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Group = QueryInt("Group");
			Pool = QueryInt("Pool");
			Index = QueryInt("Index");
			Type = QueryInt("Type");
			IsBigReward = QueryBoolean("IsBigReward");
			ClassId = QueryInt("ClassId");
			Amount = QueryInt("Amount");
			Weight = QueryInt("Weight");
			return base.Initialize();
		}
	}
}
