/*
 * Exposes a long version under key p1 and an integer state under key p2 of a gameplay object, each
 * read as zero when unset.
 */
using System;

namespace ETModel
{
	public class CastlePeakProfile: AGameplayObject
	{
		public override string DataKey => "p1";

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

		public CastlePeakProfile(DDomain domain, DData db) : base(domain, db)
		{
		}
	}
}
