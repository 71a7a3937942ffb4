/*
 * Gives a chance-gated random flip: when the roll against CommonConfig.RallyPuzzleRule.Chance
 * succeeds, one of the given cells not yet bonused is picked at random and awarded through the
 * handler.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	public static partial class ThemeComponentSystem
	{
		/// <summary>
		/// 随机翻牌：以规则的概率，在这些格中随机翻开一格未翻开的（发放该格奖励）
		/// </summary>
		private static void FlipRandom(Role role, RallyPuzzle theme, IThemeHandler handler, int[] cells)
		{
			if (RandomX.I.Next(100) >= CommonConfig.RallyPuzzleRule.Chance)
			{
				return;
			}
			var list = new List<int>();
			foreach (int no in cells)
			{
				if (!theme.IsBonused(no))
				{
					list.Add(no);
				}
			}
			// If every cell is already bonused, the roll is spent and nothing is awarded.
			if (list.Count > 0)
			{
				handler.DoBonus(role, list[RandomX.I.Next(list.Count)]);
			}
		}
	}
}
