namespace ETModel
{
	/// <summary>
	/// 军团战据点 as the zone's legion war keeps it: a stronghold under its guid, with the legion
	/// that holds it under "legion" (key guessed).
	/// </summary>
	public class LegionWarPoint : DEntity
	{
		public LegionWarPoint(DContainer container, string index, DData db, bool isDirty)
			: base(container, index, db, isDirty)
		{
		}

		public string Guid => m_Index;

		/// <summary>
		/// 所属军团
		/// </summary>
		public string Legion
		{
			get { return GetString("legion", string.Empty); }
			set { SetString("legion", value); }
		}

		/// <summary>
		/// 防守战力 (p2, as the legion's own LegionPoint keeps it)
		/// </summary>
		public long Power
		{
			get { return GetLong("p2", 0); }
			set { SetLong("p2", value); }
		}
	}
}
