/*
 * Checks whether a mini-game level's reward can be claimed, with one overload each for the jump
 * map, bubble dragon and merge watermelon games. Each overload looks up the level row and refuses
 * when the game state or row is missing or the level is already claimed. It then picks the best
 * score of the level's mode through GetMaxScore and compares it with the level's Score.
 */
using ETModel;

namespace ETHotfix
{
	/// <summary>
	/// 小游戏（跳跳乐、泡泡龙、合成大西瓜）的关卡奖励：关卡所属模式的最高分达到关卡分数且未领取即可领取
	/// （按最高分判断是从调用方推断的）
	/// </summary>
	public static partial class ThemeExtension
	{
		private static int GetMaxScore(int type, int max1, int max2, int max3)
		{
			// Modes 1, 2 and 3 select the first, second and third best score; any other mode gives
			// 0, so such a level passes only when its Score is 0 or less.
			switch (type)
			{
				case 1: return max1;
				case 2: return max2;
				case 3: return max3;
			}
			return 0;
		}

		public static bool CheckCanBonus(ThemeJumpMapGame self, int levelId)
		{
			var level = JumpMapGameLevelConfigCategory.Instance.Get(levelId);
			if (self == null || level == null || self.IsBonused(levelId))
				return false;
			return GetMaxScore(level.Type, self.MaxScore1, self.MaxScore2, self.MaxScore3) >= level.Score;
		}

		public static bool CheckCanBonus(BubbleDragon self, int levelId)
		{
			var level = HalloweenBubbleLevelConfigCategory.Instance.Get(levelId);
			if (self == null || level == null || self.IsBonused(levelId))
				return false;
			return GetMaxScore(level.Type, self.MaxScore1, self.MaxScore2, self.MaxScore3) >= level.Score;
		}

		public static bool CheckCanBonus(ThemeMergeBigWatermelon self, int levelId)
		{
			var level = MergeBigWatermelonLevelConfigCategory.Instance.Get(levelId);
			if (self == null || level == null || self.IsBonused(levelId))
				return false;
			// Watermelon levels pick their mode by Group instead of Type.
			return GetMaxScore(level.Group, self.MaxScore1, self.MaxScore2, self.MaxScore3) >= level.Score;
		}
	}
}
