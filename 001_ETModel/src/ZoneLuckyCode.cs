/*
 * Keeps the zone's lucky code play in the cross-server Redis, as every ZoneGameplayDomain does. On
 * Import, all four objects are built from the same loaded data and registered with the domain. The
 * four small subclasses only give the shared lucky code types a zone-side name.
 */
namespace ETModel
{
	/// <summary>
	/// 天域幸运码：档案（期号、状态、已发码数）、本期码表（码 → 角色）、本期中奖与往期展示
	/// </summary>
	public class ZoneLuckyCode : ZoneGameplayDomain
	{
		public ZoneLuckyCodeProfile Profile;
		public ZoneLuckyCodeTable Table;
		public ZoneLuckyCodePrize Prize;
		public ZoneLuckyCodeBoard Board;

		/// <summary>
		/// The domain uses the key list LuckyCodeSaveKey.All instead of its default.
		/// </summary>
		protected override string[] DataKeys => LuckyCodeSaveKey.All;

		public ZoneLuckyCode()
			: base("ZoneLuckyCode") { }

		protected override void Import(DData data)
		{
			Profile = AddDObject(new ZoneLuckyCodeProfile(this, data));
			Table = AddDObject(new ZoneLuckyCodeTable(this, data));
			Prize = AddDObject(new ZoneLuckyCodePrize(this, data));
			Board = AddDObject(new ZoneLuckyCodeBoard(this, data));
		}
	}

	/// <summary>
	/// The constructor only passes its arguments on, so this type behaves exactly like
	/// LuckyCodeProfile.
	/// </summary>
	public class ZoneLuckyCodeProfile : LuckyCodeProfile
	{
		public ZoneLuckyCodeProfile(DDomain domain, DData db) : base(domain, db) { }
	}

	public class ZoneLuckyCodeTable : LuckyCodeTable
	{
		public ZoneLuckyCodeTable(DDomain domain, DData db) : base(domain, db) { }
	}

	public class ZoneLuckyCodePrize : LuckyCodePrize
	{
		public ZoneLuckyCodePrize(DDomain domain, DData db) : base(domain, db) { }
	}

	public class ZoneLuckyCodeBoard : LuckyCodeBoard
	{
		public ZoneLuckyCodeBoard(DDomain domain, DData db) : base(domain, db) { }
	}
}
