/*
 * Pass theme whose ProgValue counts days since the stored day, computed as max(0, today minus pv)
 * + 1. If Daily.Day is 12 and pv holds 10, it reads 3.
 */
using System;

namespace ETModel
{
	public class ThemeFavorLoginPass : ThemeFavorPass
    {
		public override int ProgValue
		{
			get
			{
				return Math.Max(0, Domain.Daily.Day - GetInt("pv")) + 1;
			}
			set
			{
				SetInt("pv", value);
			}
		}

		public ThemeFavorLoginPass(DContainer container, string index, DData db)
			: base(container, index, db)
		{
		}
	}
}
