using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The god region host rewards by rank (the row's Id): the host's gold output (GlodNum) and the
	/// bonus columns.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class GodRegionHostRewardConfigCategory : ACategory<GodRegionHostRewardConfig>
	{
		public static GodRegionHostRewardConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class GodRegionHostRewardConfig : IConfig
	{
		protected int m_GlodNum;

		public int GlodNum { get { Initialize(); return m_GlodNum; } protected set { m_GlodNum = value; } }

		public List<BonusInfo> GetBonusList()
		{
			return GetBonusInfos();
		}

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			GlodNum = QueryInt("GlodNum");
			return base.Initialize();
		}
	}
}
