/*
 * Reads and writes a long version under key p1 and an integer state under p2, each zero when
 * unset; the data argument may be omitted.
 */
using System;

namespace ETModel
{
	public class LegionWarProfile: AGameplayObject
	{
		public long Version
		{
			get
			{
				return this.GetLong("p1", 0);
			}
			set
			{
				this.SetLong("p1", value);
			}
		}

		public int State
		{
			get
			{
				return this.GetInt("p2", 0);
			}
			set
			{
				this.SetInt("p2", value);
			}
		}

		public override string DataKey => "p1";

		public LegionWarProfile(DDomain domain, DData db = null) : base(domain, db)
		{
		}
	}
}
