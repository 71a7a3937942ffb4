/*
 * Handles five region-survey messages through one shared ProcessCommand, where each subclass
 * changes only the message ID: 8760 reroll, 8761 start, 8762 claim, 8763 claim all, 8764 sync.
 * Every request loads the theme by "id", rejects it when missing, not open or survey-closed, and
 * calls EnsureRegionSurvey before branching. Sync returns right after that; the others look up the
 * task for "region" and, except claim-all, require its InstanceId to match the client's
 * "instance". Rerolling charges item 1002, starting stores a reward snapshot from a preview, and
 * claiming marks tasks claimed, saves them, then pays out.
 */
using System;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    public class CMD_THEME_REGION_SURVEY_REFRESH : RoleCommand
    {
        public override ushort GetMsgID() => 8760;
        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            var theme = role.GetTheme<ThemeRegionSurvey>(args.QueryInt("id"));
            if (theme == null || !theme.IsOpening() || theme.SurveyClosed)
                return ResponseUtil.CommonError("Activity_Over");
            theme.EnsureRegionSurvey();
            var msgId = GetMsgID();
            // Sync needs only the ensure call above, so it returns before any task lookup or
            // write.
            if (msgId == 8764)
                return ResponseUtil.Success;
            var old = theme.GetSurveyTask(args.QueryInt("region"));
            // A missing task yields a null InstanceId, which never equals the requested long, so
            // it fails here too; claim-all skips this check because it ignores the named task.
            if (msgId != 8763 && old?.InstanceId != args.QueryLong("instance")) return ResponseUtil.CommonError("Data_Error");
            var now = DateMgr.Game.Now;
            if (msgId == 8760)
            {
                // Only a task not started yet may be rerolled; the price is checked before anything is
                // written.
                if (old.StoredState != RegionSurveyTaskState.Ready) return ResponseUtil.CommonError("Data_Error");
                var day = ThemeExtension.GetRegionSurveyDay();
                var price = theme.GetRegionSurveyRefreshPrice(day);
                if (role.GetItemNum(1002) < price) return ResponseUtil.CommonError("Data_Error");
                var task = ThemeExtension.GenerateSurveyTask(theme, old.RegionId, theme.GetNextSurveyInstanceId(), theme.GetSurveyRefresh(day).Day);
                theme.CommitSurveyRefresh(task, old.InstanceId, day, price, 3, CommonConfig.RegionSurveyRefreshPrices);
                // The item is deducted only after the refresh is committed, and not at all when
                // the price is zero.
                if (price > 0) role.CostItem(1002, price, theme.GetConfig().Name);
            }
            else if (msgId == 8761)
            {
                if (old.StoredState != RegionSurveyTaskState.Ready) return ResponseUtil.CommonError("Data_Error");
                var heroes = args.QueryLongArray("heroes", false);
                var shapeIndex = args.QueryInt("shape");
                RegionSurveyTaskData started;
                // Both exception types from the preview or Start map to Data_Error, and in that
                // case nothing is saved.
                try
                {
                    var rewardSnapshot = ThemeExtension.PreviewRegionSurvey(role, theme, old, heroes, shapeIndex);
                    started = old.Start(old.InstanceId, now, heroes, shapeIndex, rewardSnapshot);
                }
                catch (ArgumentException)
                {
                    return ResponseUtil.CommonError("Data_Error");
                }
                catch (InvalidOperationException)
                {
                    return ResponseUtil.CommonError("Data_Error");
                }
                // The started task replaces the stored one under the old instance id.
                theme.SaveSurveyTask(started, old.InstanceId);
            }
            else
            {
                // Claim-all takes every claimable task; single claim takes the named one and fails
                // unless it is claimable.
                var selected = msgId == 8763
                    ? theme.GetSurveyTasks().Where(x => x.GetState(now) == RegionSurveyTaskState.Claimable).ToArray()
                    : new[] { old };
                // The recheck makes a single claim fail unless its task is claimable, and makes
                // claim-all fail when nothing is claimable.
                if (selected.Length == 0 || selected.Any(x => x.GetState(now) != RegionSurveyTaskState.Claimable)) return ResponseUtil.CommonError("Data_Error");
                var pairs = ThemeExtension.BuildRegionSurveyPayout(selected, now);
                var tasks = theme.GetSurveyTasks();
                // Tasks are marked claimed and saved before any bonus is granted.
                for (var i = 0; i < tasks.Length; ++i)
                    if (selected.Any(x => x.InstanceId == tasks[i].InstanceId)) tasks[i] = tasks[i].MarkClaimed(tasks[i].InstanceId, now);
                theme.SaveSurveyTasks(tasks);
                // The payout array is read as alternating first and second GiveBonus arguments,
                // two entries per grant.
                for (var i = 0; i < pairs.Length; i += 2)
                    role.GiveBonus(pairs[i], pairs[i + 1], theme.GetConfig().Name);
                ThemeExtension.EnsureRegionSurvey(theme);
            }
            // For claim-all the looked-up task may be null, so region and instance can log empty.
            Log.Event("区域调查", $"角色 {role.Guid} 活动 {theme.ID} 命令 {msgId} 区域 {old?.RegionId} 实例 {old?.InstanceId}");
            return ResponseUtil.Success;
        }
    }
    /// <summary>
    /// Subclasses override only the message ID; all behaviour comes from the branches in
    /// ProcessCommand.
    /// </summary>
    public class CMD_THEME_REGION_SURVEY_START : CMD_THEME_REGION_SURVEY_REFRESH { public override ushort GetMsgID() => 8761; }
    public class CMD_THEME_REGION_SURVEY_CLAIM : CMD_THEME_REGION_SURVEY_REFRESH { public override ushort GetMsgID() => 8762; }
    public class CMD_THEME_REGION_SURVEY_CLAIM_ALL : CMD_THEME_REGION_SURVEY_REFRESH { public override ushort GetMsgID() => 8763; }
    public class CMD_THEME_REGION_SURVEY_SYNC : CMD_THEME_REGION_SURVEY_REFRESH { public override ushort GetMsgID() => 8764; }
}
