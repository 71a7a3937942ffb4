using ETModel;

namespace ETHotfix
{
	[Config((int)ETModel.ConfigType.Config)]
	public class TohnoConfigCategory : ACategory<TohnoConfig>
	{
		public static TohnoConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}

		/// <summary>
		/// The newest chapter the player has opened: the last, in Id order, of the chapters whose
		/// stars and level it has (0 for none).
		/// </summary>
		public int GetTohnoNewChapter(Player player)
		{
			int stars = player.TohnoInfo.GetTohnoAllStarEx();
			int[] keys = GetKeys();
			System.Array.Sort(keys);
			int chapter = 0;
			foreach (int id in keys)
			{
				TohnoConfig config = dict[id];
				if (config.NeedStar > stars || config.NeedLevel > player.Level)
					break;
				chapter = id;
			}
			return chapter;
		}
	}

	/// <summary>
	/// One Tohno chapter (its Id): the stars and player level it needs, and the diamond cost of
	/// each sweep of the day (WipeOut[n] for the sweep after n sweeps).
	/// </summary>
	public class TohnoConfig : IConfig
	{
		protected int m_NeedStar;
		protected int m_NeedLevel;
		protected int[] m_WipeOut;

		public int NeedStar { get { Initialize(); return m_NeedStar; } protected set { m_NeedStar = value; } }
		public int NeedLevel { get { Initialize(); return m_NeedLevel; } protected set { m_NeedLevel = value; } }
		// 扫荡花费
		public int[] WipeOut { get { Initialize(); return m_WipeOut; } protected set { m_WipeOut = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			NeedStar = QueryInt("NeedStar");
			NeedLevel = QueryInt("NeedLevel");
			WipeOut = QueryIntArrayS("WipeOut");
			return base.Initialize();
		}
	}
}
