using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The void clash battle by theme (the row's Id): the base behaviour of each boss (BossSkill, by
	/// the 1-based boss index; its three behaviours are base+1 to base+3).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class VoidClashBattleConfigCategory : ACategory<VoidClashBattleConfig>
	{
		public static VoidClashBattleConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class VoidClashBattleConfig : IConfig
	{
		protected int[] m_BossSkill;

		public int[] BossSkill { get { Initialize(); return m_BossSkill; } protected set { m_BossSkill = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			BossSkill = QueryIntArrayS("BossSkill");
			return base.Initialize();
		}
	}
}
