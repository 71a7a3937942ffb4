using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The battle columns of a unit row.
	/// </summary>
	public partial class UnitConfig
	{
		/// <summary>
		/// The kind of attack (physical or magic) the unit deals.
		/// </summary>
		public AtkType AtkType => QueryEnum<AtkType>("AtkType");
	}
}
