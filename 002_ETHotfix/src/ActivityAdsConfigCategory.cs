/*
 * Answers queries over ad-activity rows and updates a player's Activity record against them.
 * WatchReward rows form groups claimed one at a time in No order, Milestone rows unlock as
 * progress accumulates, and PrivilegeDaily and DailyFree each resolve to a single row. Per-player
 * state lives in the Activity: a claim flag per row No through IsBonused and SetBonused, and
 * ProgValue for milestone progress. Milestones run in rounds: once progress reaches the largest
 * Cond and every enabled milestone is claimed, TryCompleteMilestoneRound carries the excess
 * progress over and clears the claims. Every lookup and count skips disabled rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    [Config]
    public class ActivityAdsConfigCategory : ActivityConfigCategory
    {
        /// <summary>
        /// Returns the lowest-No enabled WatchReward row in the group that the activity has not yet
        /// claimed. It returns null when activity is null or the group is used up. Example: group
        /// rows No 3, 5 and 8 with 3 claimed gives 5.
        /// </summary>
        public ActivityAdsConfig GetNextWatch(Activity activity, int group)
        {
            if (activity == null)
                return null;

            ActivityAdsConfig result = null;
            foreach (ActivityAdsConfig config in Values)
            {
                if (config.Kind != ActivityAdsKind.WatchReward)
                    continue;
                if (config.Group != group)
                    continue;
                if (config.Disabled)
                    continue;
                if (activity.IsBonused(config.No))
                    continue;
                if (result == null || config.No < result.No)
                {
                    result = config;
                }
            }
            return result;
        }

        /// <summary>
        /// Same selection as GetNextWatch but without the claim check, so it returns the group's
        /// first row even before any watch.
        /// </summary>
        public ActivityAdsConfig GetGroupPreview(int group)
        {
            ActivityAdsConfig result = null;
            foreach (ActivityAdsConfig config in Values)
            {
                if (config.Kind != ActivityAdsKind.WatchReward)
                    continue;
                if (config.Group != group)
                    continue;
                if (config.Disabled)
                    continue;
                if (result == null || config.No < result.No)
                {
                    result = config;
                }
            }
            return result;
        }

        /// <summary>
        /// Counts the enabled WatchReward rows in the group. Paired with GetGroupCompleted it gives
        /// done out of total, such as 1 of 3 in the example above.
        /// </summary>
        public int GetGroupLimit(int group)
        {
            int result = 0;
            foreach (ActivityAdsConfig config in Values)
            {
                if (config.Kind != ActivityAdsKind.WatchReward)
                    continue;
                if (config.Group != group)
                    continue;
                if (config.Disabled)
                    continue;
                ++result;
            }
            return result;
        }

        public int GetGroupCompleted(Activity activity, int group)
        {
            if (activity == null)
                return 0;

            int result = 0;
            foreach (ActivityAdsConfig config in Values)
            {
                if (config.Kind != ActivityAdsKind.WatchReward)
                    continue;
                if (config.Group != group)
                    continue;
                if (config.Disabled)
                    continue;
                if (!activity.IsBonused(config.No))
                    continue;
                ++result;
            }
            return result;
        }

        /// <summary>
        /// Refills the caller's list in place, sorted by Cond ascending. List.Sort is not stable,
        /// so rows sharing a Cond have no fixed order.
        /// </summary>
        public void GetMilestones(List<ActivityAdsConfig> result)
        {
            result.Clear();
            foreach (ActivityAdsConfig config in Values)
            {
                if (config.Kind != ActivityAdsKind.Milestone)
                    continue;
                if (config.Disabled)
                    continue;
                result.Add(config);
            }
            result.Sort((a, b) => a.Cond.CompareTo(b.Cond));
        }

        /// <summary>
        /// Largest Cond among enabled milestones, or 0 when there are none; this value is the
        /// length of one round.
        /// </summary>
        public int GetMaxMilestoneCond()
        {
            int result = 0;
            foreach (ActivityAdsConfig config in Values)
            {
                if (config.Kind != ActivityAdsKind.Milestone)
                    continue;
                if (config.Disabled)
                    continue;
                if (config.Cond > result)
                    result = config.Cond;
            }
            return result;
        }

        /// <summary>
        /// A null activity and negative progress both read as 0.
        /// </summary>
        public int GetMilestoneProgress(Activity activity)
        {
            return Math.Max(0, activity?.ProgValue ?? 0);
        }

        /// <summary>
        /// Progress clamped to the round length: a largest Cond of 100 with ProgValue 130 gives
        /// 100. Returns 0 when no milestone is enabled.
        /// </summary>
        public int GetMilestoneRoundProgress(Activity activity)
        {
            int maxCond = GetMaxMilestoneCond();
            if (maxCond <= 0)
                return 0;
            return Math.Min(maxCond, GetMilestoneProgress(activity));
        }

        /// <summary>
        /// Picks the unclaimed enabled milestone with the smallest Cond that clamped progress has
        /// reached, breaking ties by the lower No. Example: progress 50, Cond 20 already claimed,
        /// Cond 40 and Cond 60 both open, returns the Cond 40 row.
        /// </summary>
        public ActivityAdsConfig GetClaimableMilestone(Activity activity)
        {
            if (activity == null)
                return null;

            int roundProgress = GetMilestoneRoundProgress(activity);
            ActivityAdsConfig result = null;
            foreach (ActivityAdsConfig config in Values)
            {
                if (config.Kind != ActivityAdsKind.Milestone)
                    continue;
                if (config.Disabled)
                    continue;
                if (activity.IsBonused(config.No))
                    continue;
                if (roundProgress < config.Cond)
                    continue;
                if (result == null || config.Cond < result.Cond || (config.Cond == result.Cond && config.No < result.No))
                {
                    result = config;
                }
            }
            return result;
        }

        /// <summary>
        /// Also true when the round is complete with nothing left to claim, which is the state
        /// TryCompleteMilestoneRound acts on.
        /// </summary>
        public bool HasClaimableMilestone(Activity activity)
        {
            return GetClaimableMilestone(activity) != null || IsMilestoneRoundComplete(activity);
        }

        /// <summary>
        /// Compares raw ProgValue, not the clamped value, against the largest Cond, then requires
        /// every enabled milestone to be claimed. hasMilestone stops an empty set from counting as
        /// complete.
        /// </summary>
        public bool IsMilestoneRoundComplete(Activity activity)
        {
            int maxCond = GetMaxMilestoneCond();
            if (activity == null || maxCond <= 0 || activity.ProgValue < maxCond)
                return false;

            bool hasMilestone = false;
            foreach (ActivityAdsConfig config in Values)
            {
                if (config.Kind != ActivityAdsKind.Milestone)
                    continue;
                if (config.Disabled)
                    continue;
                hasMilestone = true;
                if (!activity.IsBonused(config.No))
                    return false;
            }
            return hasMilestone;
        }

        public bool TryCompleteMilestoneRound(Activity activity)
        {
            if (!IsMilestoneRoundComplete(activity))
                return false;

            // Carries the excess into the next round: ProgValue 130 with a round length of 100
            // leaves 30.
            activity.ProgValue = Math.Max(0, activity.ProgValue - GetMaxMilestoneCond());
            foreach (ActivityAdsConfig config in Values)
            {
                if (config.Kind != ActivityAdsKind.Milestone)
                    continue;
                if (config.Disabled)
                    continue;
                // Only enabled milestones are reset; a disabled row keeps whatever claim flag it
                // had.
                activity.SetBonused(config.No, false);
            }
            return true;
        }

        /// <summary>
        /// Calls ClearProgress and clears the claim flag of every non-milestone row, disabled ones
        /// included. Milestone claims survive, and ProgValue is not assigned here.
        /// </summary>
        public void ResetDaily(Activity activity)
        {
            if (activity == null) return;
            activity.ClearProgress();
            foreach (ActivityAdsConfig config in Values)
            {
                if (config.Kind == ActivityAdsKind.Milestone)
                    continue;
                activity.SetBonused(config.No, false);
            }
        }

        /// <summary>
        /// Unlike ResetDaily, this zeroes ProgValue and clears both WatchReward and Milestone
        /// claims, disabled rows included. Rows of other kinds keep their flags.
        /// </summary>
        public void ResetPurchaseTimes(Activity activity)
        {
            if (activity == null) return;
            activity.ProgValue = 0;
            activity.ClearProgress();
            foreach (ActivityAdsConfig config in Values)
            {
                if (config.Kind != ActivityAdsKind.WatchReward && config.Kind != ActivityAdsKind.Milestone)
                    continue;
                activity.SetBonused(config.No, false);
            }
        }

        /// <summary>
        /// Returns the first enabled PrivilegeDaily row in Values order, or null if there is none;
        /// GetDailyFree does the same for DailyFree.
        /// </summary>
        public ActivityAdsConfig GetPrivilegeDaily()
        {
            foreach (ActivityAdsConfig config in Values)
            {
                if (config.Kind != ActivityAdsKind.PrivilegeDaily)
                    continue;
                if (config.Disabled)
                    continue;
                return config;
            }
            return null;
        }

        public ActivityAdsConfig GetDailyFree()
        {
            foreach (ActivityAdsConfig config in Values)
            {
                if (config.Kind != ActivityAdsKind.DailyFree)
                    continue;
                if (config.Disabled)
                    continue;
                return config;
            }
            return null;
        }

        public static ActivityAdsConfigCategory Instance;
        public override System.Type ConfigType => typeof(ActivityAdsConfig);
        public override string ConfigFile => "Activity/ActivityAdsConfig";
        public override void EndInit()
        {
            base.EndInit();
            Instance = this;
        }
    }
}
