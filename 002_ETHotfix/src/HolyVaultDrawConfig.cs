/*
 * Loads the holy vault draw rows and groups them by Group, so that one draw level's prizes can be
 * fetched together as a HolyVaultDrawGroupConfig. OnInitialized walks every row. It creates a
 * group the first time a Group value appears and appends each row to its group. GetGroupConfig
 * calls Initialize before the lookup, so the grouping exists by then. Each row reads its columns
 * lazily: every property getter calls Initialize, which fills all fields on the first call and
 * returns false on later ones.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 圣物宝库抽奖：每个抽奖等级（Group）一组奖品，各有格位（Index）、奖励（ClassId、Amount）、权重（Weight），
	/// Big 为大奖（保底时只在大奖中抽）。Column names guessed.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class HolyVaultDrawConfigCategory : ACategory<HolyVaultDrawConfig>
	{
		public static HolyVaultDrawConfigCategory Instance;

		protected Dictionary<int, HolyVaultDrawGroupConfig> m_Groups = new Dictionary<int, HolyVaultDrawGroupConfig>();

		protected override void OnInitialized()
		{
			base.OnInitialized();
			// Assigning a new dictionary here makes each pass group the rows afresh instead of
			// appending them to groups from an earlier pass.
			m_Groups = new Dictionary<int, HolyVaultDrawGroupConfig>();
			foreach (HolyVaultDrawConfig config in dict.Values)
			{
				if (!m_Groups.TryGetValue(config.Group, out var group))
				{
					group = new HolyVaultDrawGroupConfig();
					m_Groups.Add(config.Group, group);
				}
				group.Configs.Add(config);
			}
		}

		/// <summary>
		/// 抽奖等级的奖品组，没有时为 null
		/// </summary>
		public HolyVaultDrawGroupConfig GetGroupConfig(int group)
		{
			Initialize();
			// A Group with no rows gives null. For example, GetGroupConfig(7) returns null when no
			// row has Group 7.
			return m_Groups.TryGetValue(group, out var configs) ? configs : null;
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class HolyVaultDrawConfig : IConfig
	{
		protected int m_Group;
		protected int m_Index;
		protected int m_ClassId;
		protected int m_Amount;
		protected int m_Weight;
		protected bool m_Big;

		public int Group { get { Initialize(); return m_Group; } protected set { m_Group = value; } }
		public int Index { get { Initialize(); return m_Index; } protected set { m_Index = value; } }
		public int ClassId { get { Initialize(); return m_ClassId; } protected set { m_ClassId = value; } }
		public int Amount { get { Initialize(); return m_Amount; } protected set { m_Amount = value; } }
		public int Weight { get { Initialize(); return m_Weight; } protected set { m_Weight = value; } }
		public bool Big { get { Initialize(); return m_Big; } protected set { m_Big = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Group = QueryInt("Group");
			Index = QueryInt("Index");
			ClassId = QueryInt("ClassId");
			Amount = QueryInt("Amount");
			Weight = QueryInt("Weight");
			// Big marks the rows that SelectGuard keeps when it draws only among big prizes.
			Big = QueryBoolean("Big");
			return base.Initialize();
		}
	}
}
