using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The title levels (the row's Id): what taking the next title from it gives (rewards, an
	/// unlock, a unit slot) and the attributes the title adds.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class TitleLevelConfigCategory : ACategory<TitleLevelConfig>
	{
		public static TitleLevelConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class TitleLevelConfig : MultiAttrConfigBase
	{
		protected int m_Unlock;
		protected int m_AnimId;

		// 升级时解锁的功能
		public int Unlock { get { Initialize(); return m_Unlock; } protected set { m_Unlock = value; } }
		// 升级时解锁的单位槽位
		public int AnimId { get { Initialize(); return m_AnimId; } protected set { m_AnimId = value; } }

		public TitleLevelConfig()
		{
			m_HasBonus = true;
		}

		/// <summary>
		/// The promotion rewards. No channel columns show in any file, so every channel gets the
		/// row's BonusId/BonusNum rewards.
		/// </summary>
		public List<BonusInfo> GetChannelBonusInfos()
		{
			return GetBonusInfos();
		}

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Unlock = QueryInt("Unlock");
			AnimId = QueryInt("AnimId");
			return base.Initialize();
		}
	}
}
