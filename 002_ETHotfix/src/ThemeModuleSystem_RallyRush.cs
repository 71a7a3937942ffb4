/*
 * Keeps each role's live betting array in the module's working data, keyed by role Guid. The same
 * code settles match results into the role's RallyRush theme and serves match seeds per round.
 * Every method does nothing and returns 0 or null when no working data exists for the theme.
 */
using System;
using ETModel;

namespace ETHotfix
{
	public static partial class ThemeModuleSystem
	{
		public static void SetBetting(this RallyRushModule self, Role role, Theme theme, int round, int value)
		{
			var data = self.GetWorking(theme.ID);
			if (data != null)
			{
				var array = data.GetIntArray(role.Guid);
				if (array == null)
				{
					// A new array starts with the theme's ProgValue2 in slot 0, and slot 1 is
					// stamped with the current time on every write.
					array = new int[6] { theme.ProgValue2,0,0,0,0,0 };
				}
				array[1] = DateMgr.Game.Now;
				var fragment = new FragmentArray32(array, 2, 4);
				fragment.Set(round, value);
				// The array is written back on every call, so a newly created array is stored too.
				data.Set(role.Guid, array);		
			}
		}

		public static void SetBetting(this RallyRushModule self, Role role, Theme theme, int[] votes)
		{
			var data = self.GetWorking(theme.ID);
			if (data != null)
			{
				var array = data.GetIntArray(role.Guid);
				if (array == null)
				{
					array = new int[6] { theme.ProgValue2,0,0,0,0,0 };
				}
				array[1] = DateMgr.Game.Now;
				var vs = new FragmentArray32(votes, 4);
				var fragment = new FragmentArray32(array, 2, 4);
				// All packed votes are copied over the stored ones in one step, unlike the
				// single-round overload above.
				vs.CopyTo(ref fragment);
				data.Set(role.Guid, array);						
			}
		}

		public static void Balance(this RallyRushModule self, Role role, int themeId,long time,int score)
		{
			var data = self.GetWorking(themeId);
			if (data != null)
			{
				var theme = role.GetTheme(themeId) as RallyRush;
				// Only a theme whose StartTime equals the given time is credited, so a result from
				// an earlier run of the theme is dropped.
				if (theme != null && theme.StartTime == time)
				{
					theme.ProgValue++;
					theme.ProgValue2 += score;
					theme.JoinTimes++;
				}
			}
		}

		public static int GetMatchSeed(this RallyRushModule self, int themeId, int round)
		{
			if (round > 30)
			{
				return 0;
			}
			var data = self.GetWorking(themeId);
			if (data == null)
			{
				return 0;
			}
			var seeds = data.Seeds;
			// Rounds are 1-based: round 5 reads seeds[4], and seeds shorter than the round give 0.
			if (seeds == null || seeds.Length < round)
			{
				return 0;
			}
			return seeds[round - 1];
		}

		public static int[] GetMatchSeed(this RallyRushModule self, int themeId)
		{
			var data = self.GetWorking(themeId);
			if (data == null)
			{
				return null;
			}
			return data.Seeds;
		}
	}
}
