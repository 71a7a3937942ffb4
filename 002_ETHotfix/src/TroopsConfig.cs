using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// The base of the troops tables.
	/// </summary>
	public class TroopsConfigCategory : ACategory<TroopsConfig>
	{
	}

	/// <summary>
	/// The base of the troops rows: one wave's unit; a row class overrides the columns its table
	/// holds.
	/// </summary>
	public class TroopsConfig : IConfig
	{
		public virtual int Group { get; protected set; }
		public virtual int Wave { get; protected set; }
		public virtual int UnitID { get; protected set; }
		public virtual int Num { get; protected set; }
		public virtual int Level { get; protected set; }
		public virtual int ShowLv { get; protected set; }
		public virtual bool IsTeam { get; protected set; }
		public virtual float[] Delay { get; protected set; }
		public virtual DData Other { get; protected set; }
		public virtual int[] BirthPos { get; protected set; }
		public virtual int Site { get; protected set; }
	}
}
