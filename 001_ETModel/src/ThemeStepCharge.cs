/*
 * Purchasable theme that can be sold once. It uses s_ProgValue2 progress storage and a ProgValue
 * that counts days since the stored day: max(0, today minus pv) + 1.
 */
using System;

namespace ETModel
{
	public class ThemeStepCharge : Theme, IShopPurchasable, IShopSaleOnce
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

		public ThemeStepCharge(DContainer container, string index, DData db)
		  : base(container, index, db)
		{
			ProgFragValue = s_ProgValue2;
		}
	}
}
