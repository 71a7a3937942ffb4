using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 单位传记: one biography of a unit (UnitId), whose reward (the row's bonus) is taken once the role has the
	/// unit.
	/// </summary>
	[Config((int)ETModel.ConfigType.Config)]
	public class UnitBiographyConfigCategory : ACategory<UnitBiographyConfig>
	{
		public static UnitBiographyConfigCategory Instance;

		public override void EndInit()
		{
			base.EndInit();
			Instance = this;
		}
	}

	public class UnitBiographyConfig : IConfig
	{
		protected int m_UnitId;

		public int UnitId { get { Initialize(); return m_UnitId; } protected set { m_UnitId = value; } }

		/// <summary>
		/// Whether its reward was taken: CMD_UNIT_BIOGRAPHY keeps the last biography taken, so the biographies
		/// are taken in Id order (a guess).
		/// </summary>
		public bool IsRec(Player player)
		{
			return player.GetRecord(RecordType.UnitBiography) >= Id;
		}

		/// <summary>
		/// Open once the role has the unit.
		/// </summary>
		public bool IsUnlock(Player player)
		{
			return player.GetUnitList(UnitId)?.Count > 0;
		}

		public override bool Initialize()
		{
			if (m_Initialized)
				return false;
			UnitId = QueryInt("UnitId");
			return base.Initialize();
		}
	}
}
