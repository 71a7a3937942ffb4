using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The base of the activity tables.
	/// </summary>
	public class ActivityConfigCategory : ACategory<ActivityConfig>
	{
	}

	/// <summary>
	/// The base of the activity rows; a row class overrides the columns its table holds.
	/// </summary>
	public class ActivityConfig : IConfig
	{
		public virtual int No { get; protected set; }
		public virtual int Sort { get; protected set; }
		public virtual int Reset { get; protected set; }
		public virtual int Cond { get; protected set; }
		public virtual string Name { get; protected set; }
		public virtual string Icon { get; protected set; }
		public virtual string Product { get; protected set; }
		public virtual int Price { get; protected set; }
		public virtual string VipCheck { get; protected set; }
		public virtual int VipCond { get; protected set; }
		public virtual int VipPrice { get; protected set; }
	}
}
