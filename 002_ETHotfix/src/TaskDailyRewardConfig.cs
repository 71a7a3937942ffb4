using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The daily activity milestones: the activity they need (Require), their rewards, and the
	/// append bonuses that come on top once the player has reached a condition.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class TaskDailyRewardConfigCategory : ACategory<TaskDailyRewardConfig>
	{
		public static TaskDailyRewardConfigCategory Instance;

		/// <summary>
		/// Whether a row has an append bonus for the condition at exactly that value.
		/// </summary>
		public bool CheckConditonAndValue(int condition, int value)
		{
			foreach (TaskDailyRewardConfig config in Values)
			{
				if (config.HasAppendCondition(condition, value))
					return true;
			}
			return false;
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public partial class TaskDailyRewardConfig : IConfig
	{
		protected int m_Require;
		protected bool m_IsLast;
		protected int[] m_AppendBonus;

		public int Require { get { Initialize(); return m_Require; } protected set { m_Require = value; } }
		// 最后一档（全部完成）
		public bool IsLast { get { Initialize(); return m_IsLast; } protected set { m_IsLast = value; } }
		// 成长奖励：条件、条件值、道具、数量，四个一组（列名与排列为推测）
		public int[] AppendBonus { get { Initialize(); return m_AppendBonus; } protected set { m_AppendBonus = value; } }

		public TaskDailyRewardConfig()
		{
			m_HasBonus = true;
		}

		public bool HasAppendCondition(int condition, int value)
		{
			for (int i = 0; i + 3 < AppendBonus.Length; i += 4)
			{
				if (AppendBonus[i] == condition && AppendBonus[i + 1] == value)
					return true;
			}
			return false;
		}

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Require = QueryInt("Require");
			IsLast = QueryBoolean("IsLast");
			AppendBonus = QueryIntArrayS("AppendBonus");
			return base.Initialize();
		}
	}
}
