/*
 * Groups the region's lucky code data into four parts that are loaded together under the keys in
 * LuckyCodeSaveKey.All. Each Area class only passes its domain and data on to its LuckyCode base.
 */
namespace ETModel
{
	/// <summary>
	/// 区域幸运码：档案（期号、状态、已发码数）、本期码表（码 → 角色）、本期中奖与往期展示
	/// </summary>
	public class AreaLuckyCode : AreaGameplayDomain
	{
		public AreaLuckyCodeProfile Profile;
		public AreaLuckyCodeTable Table;
		public AreaLuckyCodePrize Prize;
		public AreaLuckyCodeBoard Board;

		protected override string[] DataKeys => LuckyCodeSaveKey.All;

		public AreaLuckyCode()
			: base("AreaLuckyCode") { }

		/// <summary>
		/// All four parts are built from the same loaded data, and each field keeps the object that
		/// AddDObject returns.
		/// </summary>
		protected override void Import(DData data)
		{
			Profile = AddDObject(new AreaLuckyCodeProfile(this, data));
			Table = AddDObject(new AreaLuckyCodeTable(this, data));
			Prize = AddDObject(new AreaLuckyCodePrize(this, data));
			Board = AddDObject(new AreaLuckyCodeBoard(this, data));
		}
	}

	public class AreaLuckyCodeProfile : LuckyCodeProfile
	{
		public AreaLuckyCodeProfile(DDomain domain, DData db) : base(domain, db) { }
	}

	public class AreaLuckyCodeTable : LuckyCodeTable
	{
		public AreaLuckyCodeTable(DDomain domain, DData db) : base(domain, db) { }
	}

	public class AreaLuckyCodePrize : LuckyCodePrize
	{
		public AreaLuckyCodePrize(DDomain domain, DData db) : base(domain, db) { }
	}

	public class AreaLuckyCodeBoard : LuckyCodeBoard
	{
		public AreaLuckyCodeBoard(DDomain domain, DData db) : base(domain, db) { }
	}
}
