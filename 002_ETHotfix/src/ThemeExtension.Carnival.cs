/*
 * Runs the carnival card round kept on a CarnivalCard record. Generate deals a deck and starts the
 * clock. TryContinue redeals at the top level while time remains. TryBalance ends the round. Deal
 * fills CardValue at indexes 1..count with shuffled pool ids and clears CardFlag. Level doubles as
 * the in-progress marker, where 0 means no round, so Generate must run before TryBalance can do
 * anything.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 嘉年华翻牌：一局为一个等级（1..MAX_LEVEL）的牌面，牌从 1 起编号，成对的牌为同一卡池（CardValue），
	/// 翻开成对的记完成（CardFlag）；一局限时 CarnivalCardPlayTime[level] 秒（计时牌加时，共不超过 MAX_TIME），
	/// 最高级翻完还有时间时换一副牌接着翻，结束时按分数和用时入排行；低等级翻完得该档奖励
	/// </summary>
	public static partial class ThemeExtension
	{
		/// <summary>
		/// 各等级的牌对数（guessed: no file shows it）
		/// </summary>
		private static readonly int[] s_CarnivalCardPairs = { 0, 4, 6, 8 };

		public static int GetCardCount(this CarnivalCard self, int level)
		{
			// Level 2 gives 6 pairs, so 12 cards. Level 0 or any level outside the table gives 0.
			return level > 0 && level < s_CarnivalCardPairs.Length ? s_CarnivalCardPairs[level] * 2 : 0;
		}

		/// <summary>
		/// 每日挑战次数：免费次数加购买次数。The free count (3) is guessed, as for the mini-games.
		/// </summary>
		public static int GetMaxTimes(this CarnivalCard self)
		{
			return 3 + self.BuyTimes;
		}

		public static bool IsCardFinish(this CarnivalCard self, int index)
		{
			return CarnivalCard.CardFlag.Check(self, index);
		}

		public static bool IsAllCardFinish(this CarnivalCard self)
		{
			int count = self.GetCardCount(self.Level);
			// The count > 0 guard keeps a level with no cards from counting as finished.
			return count > 0 && CarnivalCard.CardFlag.TotalTrue(self, count) >= count;
		}

		/// <summary>
		/// 一副牌的卡池：随机取牌对数个（计时牌只在最高级），每个两张
		/// </summary>
		private static List<int> DealCards(int level, int pairs)
		{
			var pool = new List<int>();
			foreach (CarnivalCardPoolConfig config in CarnivalCardPoolConfigCategory.Instance.GetValues())
			{
				if (!config.IsTiming || level == CarnivalCard.MAX_LEVEL)
				{
					pool.Add(config.Id);
				}
			}
			var cards = new List<int>(pairs * 2);
			// Picks are made with replacement, so one pool id can fill several pairs. An empty
			// pool yields fewer cards than requested.
			for (int i = 0; i < pairs && pool.Count > 0; i++)
			{
				int id = pool[RandomX.I.Next(pool.Count)];
				cards.Add(id);
				cards.Add(id);
			}
			return cards;
		}

		/// <summary>
		/// 发一副等级 level 的牌
		/// </summary>
		private static void Deal(this CarnivalCard self, int level)
		{
			int count = self.GetCardCount(level);
			List<int> cards = DealCards(level, count / 2);
			// Fisher–Yates shuffle, so pairs don't sit side by side.
			for (int i = cards.Count - 1; i > 0; i--)
			{
				int j = RandomX.I.Next(i + 1);
				(cards[i], cards[j]) = (cards[j], cards[i]);
			}
			CarnivalCard.CardFlag.Clear(self, count);
			for (int i = 0; i < cards.Count; i++)
			{
				CarnivalCard.CardValue.Set(self, i + 1, cards[i]);
			}
		}

		/// <summary>
		/// 开一局：发牌、清分数和连击、开始计时
		/// </summary>
		public static void Generate(this CarnivalCard self, int level)
		{
			self.Deal(level);
			self.Level = level;
			self.Score = 0;
			self.SerialTimes = 0;
			self.PlayTime = DateMgr.Game.Now;
			// For example, PlayTime 1000 and a level time of 60 give OverTime 1060.
			self.OverTime = self.PlayTime + CommonConfig.CarnivalCardPlayTime[level];
		}

		/// <summary>
		/// 计时牌加时，一局共不超过 MAX_TIME 秒
		/// </summary>
		public static void TryAddTime(this CarnivalCard self, int seconds)
		{
			// For example, with PlayTime 1000, OverTime 1060 and a MAX_TIME of 90, adding 45 gives
			// 1090, not 1105.
			self.OverTime = Math.Min(self.OverTime + seconds, self.PlayTime + CarnivalCard.MAX_TIME);
		}

		/// <summary>
		/// 最高级的牌翻完而时间未到：换一副牌接着翻（分数、连击和计时不变）
		/// </summary>
		public static bool TryContinue(this CarnivalCard self)
		{
			if (self.Level != CarnivalCard.MAX_LEVEL || !self.IsAllCardFinish() || DateMgr.Game.Now >= self.OverTime)
			{
				return false;
			}
			self.Deal(self.Level);
			return true;
		}

		/// <summary>
		/// 结束进行中的一局（force：不论是否翻完、是否到时）：最高级按分数与用时入排行，低等级翻完得该档奖励；
		/// 没有进行中的或还不能结束时为 false
		/// </summary>
		public static bool TryBalance(this CarnivalCard self, bool force)
		{
			int level = self.Level;
			if (level <= 0)
			{
				return false;
			}
			bool finished = self.IsAllCardFinish();
			long now = DateMgr.Game.Now;
			// A round ends when forced, when all cards are flipped, or when OverTime is reached.
			if (!force && !finished && now < self.OverTime)
			{
				return false;
			}

			Role role = self.Domain;
			ThemeComponent component = SingleComponent<ThemeComponent>.Instance;
			// Level is cleared before any reward, so a repeated call returns false at the level
			// check.
			self.Level = 0;
			if (level == CarnivalCard.MAX_LEVEL)
			{
				int score = self.Score;
				if (score > self.MaxScore)
				{
					self.MaxScore = score;
				}
				// The time is capped at OverTime. With PlayTime 1000, OverTime 1060 and now 1100,
				// time is 60.
				int time = (int)(Math.Min(now, self.OverTime) - self.PlayTime);
				int sendScore = CarnivalCard.BuildScore(score, time);
				self.ProgValue = sendScore;
				// ProgValue keeps the last round's score and ProgValue2 the best. The rank changes
				// only on a new best.
				if (sendScore > self.ProgValue2)
				{
					self.ProgValue2 = sendScore;
					component.TryInsertRank(role, self, sendScore);
				}
			}
			else if (finished && !self.IsBonused(level))
			{
				component.DoBonus(role, self.ID, level);
			}
			return true;
		}

		/// <summary>
		/// 扫荡一局：按该等级发的一副牌记各类卡牌数（同翻开成对的牌，计时牌不记）
		/// </summary>
		public static void AddAutoCardNum(this CarnivalCard self, int level)
		{
			List<int> cards = DealCards(level, self.GetCardCount(level) / 2);
			// Steps by 2 because each pair holds two equal ids, so each pair counts once.
			for (int i = 0; i < cards.Count; i += 2)
			{
				var config = CarnivalCardPoolConfigCategory.Instance.Get(cards[i]);
				if (config != null && !config.IsTiming)
				{
					self.AddDailyCardNum(config.Type, 1);
					self.AddTotalCardNum(config.Type, 1);
				}
			}
		}
	}
}
