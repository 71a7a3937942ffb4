/*
 * Grants a range bonus once every index in a stepped range counts as bonused.
 */
using System;
using ETModel;

namespace ETHotfix
{
	public static partial class ThemeComponentSystem
	{
		private static void CheckBonusRange(Role role, Theme theme, IThemeHandler handler, ValueTuple<int, int, int, int> value, int no)
		{
			if (value.Item1 <= 0)
			{
				return;
			}
			bool flag = true;
			// The tuple is (bonus, start, end, step), and index `no` counts as already bonused.
			// For example (5,1,5,2) checks 1, 3 and 5.
			for (int j = value.Item2; j <= value.Item3; j += value.Item4)
			{
				if (j != no && !theme.IsBonused(j))
				{
					flag = false;
					break;
				}
			}
			if (flag)
			{
				handler.DoBonus(role, value.Item1);
			}
		}
	}
}
