/*
 * Loads the home guard hero rows by level and publishes the category through Instance once EndInit
 * has run.
 */
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The home guard heroes by level (the row's Id): what they get (NormalDamage and MainSkillEff in
	/// percent, AtkCount).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class HomeGuardHeroLevelConfigCategory : ACategory<HomeGuardHeroLevelConfig>
	{
		public static HomeGuardHeroLevelConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			// Instance is set only here, after base.EndInit, so it is unset until this category
			// finishes loading.
			Instance = this;
		}
	}

	public class HomeGuardHeroLevelConfig : IConfig
	{
		protected Fix64 m_NormalDamage;
		protected int m_AtkCount;
		protected Fix64 m_MainSkillEff;

		// 百分比
		public Fix64 NormalDamage { get { Initialize(); return m_NormalDamage; } protected set { m_NormalDamage = value; } }
		public int AtkCount { get { Initialize(); return m_AtkCount; } protected set { m_AtkCount = value; } }
		// 百分比
		public Fix64 MainSkillEff { get { Initialize(); return m_MainSkillEff; } protected set { m_MainSkillEff = value; } }

		/// <summary>
		/// Every getter calls this method. The first property read therefore fills all three
		/// fields, and later calls return false without querying again.
		/// </summary>
		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			NormalDamage = QueryFix64("NormalDamage");
			AtkCount = QueryInt("AtkCount");
			MainSkillEff = QueryFix64("MainSkillEff");
			return base.Initialize();
		}
	}
}
