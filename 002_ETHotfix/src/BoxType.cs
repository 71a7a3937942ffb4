/*
 * Names each box kind by its number, from 1 up with no gaps, and adds an equality test on two
 * kinds.
 */
namespace ETHotfix
{
	/// <summary>
	/// The kinds of boxes and packs in BoxConfig.
	/// </summary>
	public enum BoxType
	{
		Golin = 1,
		Time = 2,
		TimeSelect = 3,
		Reward = 4,
		Select = 5,
		Optional = 6,
		Chip = 7,
		Judge = 8,
		MDJVoucher1 = 9,
		MDJVoucher2 = 10,
		Hero = 11,
		Coin = 12,
		UnitExp = 13,
		Exp = 14,
		Dust = 15,
		SpecialRandom = 16,
		Poolbox = 17,
		Indeterminatebox = 18,
		ZeroPointBox = 19,
		ResetRandomBox = 20,
		Obtainbox = 21,
		FX_Coupon = 22,
		EngramForge = 23,
		SmallPackage = 24,
		BigPackage = 25,
	}

	public static class BoxTypeHelper
	{
		/// <summary>
		/// Plain equality: a.Is(b) holds only when both are the same member, so no kinds are
		/// grouped together.
		/// </summary>
		public static bool Is(this BoxType a, BoxType b)
		{
			return a == b;
		}
	}
}
