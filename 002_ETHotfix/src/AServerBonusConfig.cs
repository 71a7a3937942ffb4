using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The base of the shop product rows; a row class overrides the columns its table holds.
	/// </summary>
	public class AServerBonusConfig : IConfig
	{
		public virtual int Type { get; protected set; }
		public virtual string Name { get; protected set; }
		public virtual string Title { get; protected set; }
		public virtual string Content { get; protected set; }
		public virtual string ProductId { get; protected set; }
		public virtual int Price { get; protected set; }
		public virtual int Limit { get; protected set; }
		public virtual int Require { get; protected set; }
		public virtual int Theme { get; protected set; }
		public virtual int[] WeekDays { get; protected set; }
		public virtual bool IsVoucher { get; protected set; }
		public virtual int Voucher { get; protected set; }
		public virtual bool Disable { get; protected set; }

		/// <summary>
		/// The row's rewards as mail attachments.
		/// </summary>
		public DData[] GetBonusList()
		{
			return BonusInfo.Export(this.GetBonusInfos());
		}
	}
}
