using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The base of the play shop tables.
	/// </summary>
	public class PlayShopConfigCategory : ACategory<PlayShopConfig>
	{
	}

	/// <summary>
	/// The base of the play shop rows; a row class overrides the columns its table holds.
	/// </summary>
	public class PlayShopConfig : IConfig
	{
		public virtual int Sort { get; protected set; }
		public virtual int Quality { get; protected set; }
		public virtual int CostItem { get; protected set; }
		public virtual int CostCount { get; protected set; }
		public virtual int SaleCount { get; protected set; }
		public virtual int Limit { get; protected set; }
		// 价格减免属性（定值与百分比），无则为空
		public virtual string Attr { get; protected set; }
		public virtual string AttrPt { get; protected set; }
	}
}
