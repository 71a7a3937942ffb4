/*
 * Runs one round of the Valentine question theme. GenerateAll deals the pool's question ids into
 * slots 1 to max in random order, clears the finish flags and the round score, sets QuestionIndex
 * to 1 and shows the first question. TryContinue shows a further question while index is below
 * maxIndex, and TryBalance settles the round once. ShowQuestion shuffles the four options and sets
 * OverTime, the deadline TryBalance checks.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
	public static partial class ThemeExtension
	{
		// 每题限时（秒）：答对得 15 - 用时（同 CMD_VALENTINE_QUESTION_VERIFY 的 countDown）
		private const int ValentineQuestionSeconds = 10;

		/// <summary>
		/// 开一局（CMD_VALENTINE_QUESTION_START）：题库（组为活动 ID）全部题号打乱排进各题位，清答题标记与本局分数，
		/// 从第 1 题开始
		/// </summary>
		public static void GenerateAll(this ValentineQuestion self)
		{
			int max = ThemeQuestionPoolConfigCategory.Instance.GetMaxIndex(self.ID);
			List<int> keys = ThemeQuestionPoolConfigCategory.Instance.GetGroupKeys(self.ID) ?? new List<int>();
			for (int i = 1; i <= max; i++)
			{
				// Draw without replacement: each picked id is removed, so no id fills two slots;
				// with keys {7, 9, 12} and pick 1, slot 1 gets 9 and {7, 12} remain.
				int pick = RandomX.I.Next(keys.Count);
				ValentineQuestion.QuestionValue.Set(self, i, keys[pick]);
				keys.RemoveAt(pick);
				self.SetQuestionFinish(i, false);
			}
			self.Score = 0;
			self.IsBalanced = false;
			self.PlayTime = DateMgr.Game.Now;
			self.QuestionIndex = 1;
			self.ShowQuestion();
		}

		/// <summary>
		/// 答完第 index 题后接着出下一题（题库还有题时；题号由 CMD_VALENTINE_QUESTION_VERIFY 随后加一）；没有下一题为 false
		/// </summary>
		public static bool TryContinue(this ValentineQuestion self, int index, int maxIndex)
		{
			if (index >= maxIndex)
			{
				return false;
			}
			self.ShowQuestion();
			return true;
		}

		/// <summary>
		/// 结束本局：未结算过的一局，当前题已答或已超时（force：不论）时结算——记最高分，本局分数
		/// 作进度（ProgValue）并领达到的档位奖励，最好成绩（ProgValue2）入排行；不能结算时为 false
		/// </summary>
		public static bool TryBalance(this ValentineQuestion self, bool force)
		{
			// A round already settled, or one never started (QuestionIndex 0), cannot settle
			// again.
			if (self.IsBalanced || self.QuestionIndex <= 0)
			{
				return false;
			}
			// Unforced settling waits until the current question is answered or Now reaches
			// OverTime.
			if (!force && !self.IsQuestionFinish(self.QuestionIndex) && DateMgr.Game.Now < self.OverTime)
			{
				return false;
			}

			Role role = self.Domain;
			ThemeComponent component = SingleComponent<ThemeComponent>.Instance;
			// Marked before paying, so a repeated call stops at the first guard.
			self.IsBalanced = true;
			int score = self.Score;
			if (score > self.MaxScore)
			{
				self.MaxScore = score;
			}
			// Guessed from CarnivalCard.TryBalance: the round's score is the progress, its reached tiers are paid once, the best score is ranked.
			self.ProgValue = score;
			var configs = self.GetConfigs();
			if (configs != null)
			{
				foreach (var config in configs.Values)
				{
					if (self.HasBonus(config.No))
					{
						component.DoBonus(role, self.ID, config.No);
					}
				}
			}
			// Ranked only on a new best: with a best of 80, a score of 90 ranks 90, while a score
			// of 70 changes nothing.
			if (score > self.ProgValue2)
			{
				self.ProgValue2 = score;
				component.TryInsertRank(role, self, score);
			}
			return true;
		}

		/// <summary>
		/// 出一题：四个选项顺序打乱（RandomList 第 1..4 位放选项号），开始该题计时
		/// </summary>
		private static void ShowQuestion(this ValentineQuestion self)
		{
			// Same draw without replacement: places 1 to 4 get a shuffled order of the option
			// numbers 1 to 4.
			var options = new List<int> { 1, 2, 3, 4 };
			for (int place = 1; place <= 4; place++)
			{
				int pick = RandomX.I.Next(options.Count);
				ValentineQuestion.RandomList.Set(self, place, options[pick]);
				options.RemoveAt(pick);
			}
			self.OverTime = DateMgr.Game.Now + ValentineQuestionSeconds;
		}
	}
}
