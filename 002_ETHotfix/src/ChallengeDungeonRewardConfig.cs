using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The challenge dungeon rewards by chapter * 100 + level * 10 + flag (the row's Id): the bonus
	/// columns and the chance rewards (Rewards: type, count, rate triples).
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class ChallengeDungeonRewardConfigCategory : ACategory<ChallengeDungeonRewardConfig>
	{
		public static ChallengeDungeonRewardConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class ChallengeDungeonRewardConfig : IConfig
	{
		protected Fix64[] m_Rewards;

		public Fix64[] Rewards { get { Initialize(); return m_Rewards; } protected set { m_Rewards = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Rewards = QueryFix64ArrayS("Rewards");
			return base.Initialize();
		}
	}
}
