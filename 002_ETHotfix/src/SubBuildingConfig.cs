using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The sub-buildings, by the unlock kind that opens them (the row's Id), each with the unlock
	/// kind of the main place it belongs to (MainPlace). The key and the column name are guessed
	/// from the callers.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class SubBuildingConfigCategory : ACategory<SubBuildingConfig>
	{
		public static SubBuildingConfigCategory Instance;

		/// <summary>
		/// The main place that opens with a sub-building's unlock kind, 0 for none.
		/// </summary>
		public int GetMainPlace(int unlock)
		{
			return Get(unlock)?.MainPlace ?? 0;
		}

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class SubBuildingConfig : IConfig
	{
		protected int m_MainPlace;

		public int MainPlace { get { Initialize(); return m_MainPlace; } protected set { m_MainPlace = value; } }

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			MainPlace = QueryInt("MainPlace");
			return base.Initialize();
		}
	}
}
