using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The whole-server targets of the daily boss: per target (Id) the total damages (Damages,
	/// rising) whose reaching opens each server reward tier; column name guessed.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class DailyBossTargetConfigCategory : ACategory<DailyBossTargetConfig>
	{
		public static DailyBossTargetConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class DailyBossTargetConfig : IConfig
	{
		protected long[] m_Damages;

		public long[] Damages { get { Initialize(); return m_Damages; } protected set { m_Damages = value; } }

		/// <summary>
		/// The last tier (0-based) the server's total damage reaches, -1 below the first.
		/// </summary>
		public int GetBonusIndex(long damage)
		{
			int index = -1;
			for (int i = 0; i < Damages.Length; i++)
			{
				if (damage < Damages[i])
					break;
				index = i;
			}
			return index;
		}

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			Damages = QueryLongArrayS("Damages");
			return base.Initialize();
		}
	}
}
