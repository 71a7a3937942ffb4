using System.Collections.Generic;

namespace ETModel
{
	/// <summary>
	/// 狂啸: which of a legion's members joined its wild roar game, in the current game and in the
	/// week, under KEY_LEGION_WILD_ROAR_INFO (the field keys are guessed). The lists are changed in place and set again to be
	/// saved.
	/// </summary>
	public class LegionWildRoarInfo : ILegionObject
	{
		public override string DataKey => RedisConst.KEY_LEGION_WILD_ROAR_INFO;

		public LegionWildRoarInfo(DDomain domain, DData db) : base(domain, db)
		{
		}

		public List<string> Members
		{
			get { return GetStringList("p1"); }
			set { Set("p1", value); }
		}

		public List<string> WeeklyMembers
		{
			get { return GetStringList("p2"); }
			set { Set("p2", value); }
		}
	}
}
