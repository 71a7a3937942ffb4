using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.Config)]
	public class RebateConfigCategory : ACategory<RebateConfig>
	{
		public static RebateConfigCategory Instance;

		private readonly Dictionary<string, RebateConfig> m_Accounts = new Dictionary<string, RebateConfig>();

		public override void EndInit()
		{
			base.EndInit();
			m_Accounts.Clear();
			foreach (RebateConfig config in dict.Values)
			{
				if (!string.IsNullOrEmpty(config.Account))
				{
					m_Accounts[config.Account] = config;
				}
			}
			Instance = this;
		}

		/// <summary>
		/// The rebate of an account, or null.
		/// </summary>
		public RebateConfig GetConfig(string account)
		{
			return account != null && m_Accounts.TryGetValue(account, out RebateConfig config) ? config : null;
		}
	}

	/// <summary>
	/// 返利: what an account that charged in the test gets back on the formal dists (its BonusId/BonusNum
	/// columns), and the dist it is paid on (Group, GroupNo; GroupNo 0: every dist of the group). The
	/// column names are guessed from the callers.
	/// </summary>
	public class RebateConfig : IConfig
	{
		protected string m_Account;
		protected int m_Group;
		protected int m_GroupNo;

		public string Account { get { Initialize(); return m_Account; } protected set { m_Account = value; } }
		public int Group { get { Initialize(); return m_Group; } protected set { m_Group = value; } }
		public int GroupNo { get { Initialize(); return m_GroupNo; } protected set { m_GroupNo = value; } }

		public RebateConfig()
		{
			m_HasBonus = true;
		}

		public override bool Initialize()
		{
			if (m_Initialized)
			{
				return false;
			}
			base.Initialize();
			m_Account = QueryString("Account");
			m_Group = QueryInt("Group");
			m_GroupNo = QueryInt("GroupNo");
			return true;
		}

		/// <summary>
		/// Whether rebates are paid on the dist (its group and number in the group).
		/// </summary>
		public static bool IsDistSupport(int group, int groupNo)
		{
			if (RebateConfigCategory.Instance == null)
			{
				return false;
			}
			foreach (RebateConfig config in RebateConfigCategory.Instance.GetAll())
			{
				if (config.Group == group && (config.GroupNo == 0 || config.GroupNo == groupNo))
				{
					return true;
				}
			}
			return false;
		}
	}
}
