/*
 * Decides each draw's quality for gold (3) and diamond (4) boxes with a pity counter; any other
 * box uses the diamond constants. ResolveQuality reads a caller-owned HeroSpiritBoxState by ref,
 * numbers the draw from MissCount, checks whether the previous red came early and picks the guard
 * boundary. It then either forces red or draws from weights out of PropScale built by GetRedProp
 * and FillQualityProps. Finally it writes the counters back and fills a HeroSpiritBoxDrawLog that
 * FormatDrawLog renders.
 */
using ETModel;

namespace ETHotfix
{
	public static class HeroSpiritBoxGuard
	{
		public const int PropScale = 100000;
		public const int GoldBox = 3;
		public const int DiamondBox = 4;

		/// <summary>
		/// 黄金宝箱：上一轮出红抽数不大于此值即为过早出红
		/// </summary>
		private const int GoldEarlyMax = 59;
		/// <summary>
		/// 钻石宝箱：上一轮出红抽数不大于此值即为过早出红
		/// </summary>
		private const int DiamondEarlyMax = 10;

		/// <summary>
		/// 黄金宝箱默认保底计数，即强制保底边界
		/// </summary>
		private const int GoldGuard = 150;
		/// <summary>
		/// 钻石宝箱默认保底计数，即强制保底边界
		/// </summary>
		private const int DiamondGuard = 50;

		/// <summary>
		/// 黄金宝箱：强制保底出红后下一轮保底计数的随机范围
		/// </summary>
		private const int GoldNextGuardMin = 130;
		private const int GoldNextGuardMax = 139;

		/// <summary>
		/// 钻石宝箱：强制保底出红后下一轮保底计数的随机范围
		/// </summary>
		private const int DiamondNextGuardMin = 43;
		private const int DiamondNextGuardMax = 46;

		/// <summary>
		/// 黄金宝箱权重表：抽数上限, 过早权重, 常规权重（十万制）
		/// </summary>
		private static readonly int[] GoldProps = new int[]
		{
			59, 50, 1000,
			129, 1000, 1000,
			149, 3000, 3000
		};

		/// <summary>
		/// 钻石宝箱权重表：抽数上限, 过早权重, 常规权重（十万制）
		/// </summary>
		private static readonly int[] DiamondProps = new int[]
		{
			19, 250, 5000,
			34, 5000, 5000,
			49, 15000, 15000
		};

		public static bool IsDynamicBox(int box)
		{
			return box == GoldBox || box == DiamondBox;
		}

		/// <summary>
		/// 上一轮出红是否过早：lastRedDraw 为上一轮出红时的抽数；不大于过早上限即为过早。
		/// </summary>
		public static bool IsEarlyRed(int box, int lastRedDraw)
		{
			// Zero or less means no previous red was recorded, which is never early; a gold red on
			// draw 40 makes the next round early because 40 is at most 59.
			if (lastRedDraw <= 0)
			{
				return false;
			}
			return lastRedDraw <= (box == GoldBox ? GoldEarlyMax : DiamondEarlyMax);
		}

		/// <summary>
		/// 当前轮保底计数：nextGuard 大于 0 且小于默认保底时使用 nextGuard，否则使用默认保底。
		/// </summary>
		public static int GetGuardCount(int box, int nextGuard)
		{
			int maxGuard = box == GoldBox ? GoldGuard : DiamondGuard;
			// Only a shortened boundary is honoured: gold with nextGuard 135 gives 135, while 0 or
			// 160 gives the default 150.
			if (nextGuard > 0 && nextGuard < maxGuard)
			{
				return nextGuard;
			}
			return maxGuard;
		}

		public static int RandomNextGuard(int box, RandomX random)
		{
			return random.Select(GoldBox == box ? GoldNextGuardMin : DiamondNextGuardMin, GoldBox == box ? GoldNextGuardMax : DiamondNextGuardMax);
		}

		/// <summary>
		/// 当前红色权重（十万制）；early=true 用过早权重，否则用常规权重
		/// </summary>
		public static int GetRedProp(int box, int draw, bool early)
		{
			int[] table = box == GoldBox ? GoldProps : DiamondProps;
			// Rows are three ints wide with ascending draw limits, so the first limit at or above
			// draw wins. Gold draw 100 with early false falls in the 129 row and returns 1000; a
			// draw past the last limit returns PropScale.
			for (int i = 0; i < table.Length; i += 3)
			{
				if (draw <= table[i])
				{
					return early ? table[i + 1] : table[i + 2];
				}
			}
			return PropScale;
		}

		/// <summary>
		/// 最后一档设为红色权重，其余各档按基础比例分配剩余的十万制权重，余数补给基础比例最大的一档。
		/// </summary>
		public static void FillQualityProps(int[] baseProps, int redProp, int[] result)
		{
			int redSlot = baseProps.Length - 1;
			if (redProp < 0)
			{
				redProp = 0;
			}
			if (redProp > PropScale)
			{
				redProp = PropScale;
			}
			result[redSlot] = redProp;
			int baseTotal = 0;
			int maxSlot = 0;
			for (int i = 0; i < redSlot; ++i)
			{
				baseTotal += baseProps[i];
				if (baseProps[i] > baseProps[maxSlot])
				{
					maxSlot = i;
				}
			}
			// With no positive base weight only the red slot is written, and the other entries
			// keep whatever they held.
			if (baseTotal <= 0)
			{
				return;
			}
			// 除红色档外剩余权重
			int remain = PropScale - redProp;
			int sum = 0;
			for (int i = 0; i < redSlot; ++i)
			{
				// The long product keeps remain times a base weight from overflowing int, and the
				// truncation shortfall goes to maxSlot, the first of any tied largest bases.
				// Example with bases 1, 1, 1 and red 1001: remain 98999 splits as 32999 each,
				// summing 98997, so slot 0 ends at 33001.
				int v = (int)((long)remain * baseProps[i] / baseTotal);
				result[i] = v;
				sum += v;
			}
			result[maxSlot] += remain - sum;
		}

		public static int ResolveQuality(int box, int[] baseProps, int[] buffer,
			RandomX random, ref HeroSpiritBoxState state, bool forceFirstRed,
			out HeroSpiritBoxDrawLog log)
		{
			int slots = baseProps.Length;
			// MissCount counts the non-red draws this round, so this draw is one past it; a forced
			// first red takes precedence over the guard check.
			int draw = state.MissCount + 1;
			bool early = IsEarlyRed(box, state.LastRedDraw);
			int guard = GetGuardCount(box, state.NextGuard);

			int quality;
			int redProp;
			HeroSpiritBoxRedSource source;

			if (forceFirstRed)
			{
				quality = slots;
				redProp = PropScale;
				source = HeroSpiritBoxRedSource.FirstRed;
			}
			else if (draw >= guard)
			{
				quality = slots;
				redProp = PropScale;
				source = HeroSpiritBoxRedSource.Guard;
			}
			else
			{
				redProp = GetRedProp(box, draw, early);
				FillQualityProps(baseProps, redProp, buffer);
				// Shifts the selected slot into the 1-based quality numbering in which quality
				// equal to slots is red.
				quality = random.Select(buffer, PropScale) + 1;
				source = HeroSpiritBoxRedSource.Dynamic;
			}

			bool red = quality >= slots;
			if (red)
			{
				state.LastRedDraw = draw;
				state.MissCount = 0;
				// Only a red forced by the guard sets a shortened random boundary; any other red
				// resets it to 0, the default. A non-red keeps NextGuard, so a shortened boundary
				// lasts until the next red. Example: gold MissCount 149 makes draw 150 reach guard
				// 150, and the next round might use 135.
				state.NextGuard = (source == HeroSpiritBoxRedSource.Guard) ? RandomNextGuard(box, random) : 0;
			}
			else
			{
				state.MissCount = draw;
			}
			log = new HeroSpiritBoxDrawLog
			{
				Draw = draw,
				Early = early,
				RedProp = redProp,
				Guard = guard,
				Source = source,
				Quality = quality,
				IsRed = red,
				NextGuard = GetGuardCount(box, state.NextGuard)
			};
			return quality;
		}

		public static string GetBoxName(int box)
		{
			switch (box)
			{
				case GoldBox:
					return "黄金";
				case DiamondBox:
					return "钻石";
				default:
					return box.ToString();
			}
		}

		private static string GetSourceName(HeroSpiritBoxRedSource source)
		{
			switch (source)
			{
				case HeroSpiritBoxRedSource.Guard:
					return "强制保底";
				case HeroSpiritBoxRedSource.FirstRed:
					return "首次保红";
				default:
					return "动态权重";
			}
		}

		private static string GetQualityName(HeroSpiritBoxDrawLog log)
		{
			if (log.IsRed)
			{
				return "红色";
			}
			switch (log.Quality)
			{
				case 1:
					return "蓝色";
				case 2:
					return "紫色";
				case 3:
					return "橙色";
				default:
					return log.Quality.ToString();
			}
		}

		/// <summary>
		/// 英魂宝盒抽取运营日志
		/// </summary>
		public static string FormatDrawLog(int box, HeroSpiritBoxDrawLog log)
		{
			string message = $"[英魂宝盒抽取] 宝箱={GetBoxName(box)} 上轮过早出红={log.Early} 本轮第{log.Draw}抽" +
							 $" 红色权重={log.RedProp}/{PropScale} 当前轮保底={log.Guard} 来源={GetSourceName(log.Source)} 结果={GetQualityName(log)}";
			if (log.IsRed)
			{
				message += $" -> 下轮保底={log.NextGuard} 下轮过早出红={IsEarlyRed(box, log.Draw)}";
			}
			return message;
		}
	}
}
