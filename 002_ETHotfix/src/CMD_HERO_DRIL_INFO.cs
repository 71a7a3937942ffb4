/*
 * Serves the hero drill activity. The info command returns a snapshot while the theme is
 * available. The complete command checks the request's theme, start, loop, hero and task item,
 * then returns the same snapshot. The reward command always answers with a no-reward error.
 * HeroDrillCommand holds the shared validation and the snapshot builder used by the first two
 * commands.
 */
using System.Collections.Generic;

namespace ETHotfix;

/// <summary>
/// 查询英雄试炼数据。
/// </summary>
public class CMD_HERO_DRILL_INFO : RoleCommand
{
    public override ushort GetMsgID()
    {
        return 12401;
    }

    public override async ETTask<DData> ProcessCommand(Role role, DData args)
    {
        // Awaiting an already completed task lets the method stay async while it runs
        // synchronously.
        await ETTask.CompletedTask;
        var theme = role.GetTheme<ThemeDisplay>(args.QueryInt("id"));
        if (!HeroDrillRules.Available(theme))
        {
            return ResponseUtil.CommonError(nameof(ErrCode.Activity_Over));
        }
        return HeroDrillCommand.Snapshot(theme);
    }
}

/// <summary>
/// 校验试炼英雄的任务，并返回活动快照。
/// </summary>
public class CMD_HERO_DRILL_COMPLETE : RoleCommand
{
    public override ushort GetMsgID()
    {
        return 12402;
    }

    public override async ETTask<DData> ProcessCommand(Role role, DData args)
    {
        await ETTask.CompletedTask;
        var theme = role.GetTheme<ThemeDisplay>(args.QueryInt("id"));
        // A null here covers an unavailable theme, a stale start or loop value, or a hero outside
        // the theme's group.
        var hero = HeroDrillCommand.Validate(theme, args);
        if (hero == null)
        {
            return ResponseUtil.CommonError(nameof(ErrCode.Data_Error));
        }
        // The requested item must be one of the tasks configured for the validated hero. Nothing
        // is recorded here; a match just returns the snapshot.
        foreach (var item in HeroDrillRules.Items(hero.Id))
        {
            if (item.Id == args.QueryInt("item"))
            {
                return HeroDrillCommand.Snapshot(theme);
            }
        }
        return ResponseUtil.CommonError(nameof(ErrCode.Data_Error));
    }
}

/// <summary>
/// 英雄试炼段位奖励领取，当前固定返回无奖励。
/// </summary>
public class CMD_HERO_DRILL_REWARD : RoleCommand
{
    public override ushort GetMsgID()
    {
        return 12403;
    }

    public override async ETTask<DData> ProcessCommand(Role role, DData args)
    {
        await ETTask.CompletedTask;
        // Every request gets HeroDrill_NoReward, whatever the arguments.
        return ResponseUtil.CommonError(nameof(ErrCode.HeroDrill_NoReward));
    }
}

/// <summary>
/// 英雄试炼命令的活动快照和请求校验。
/// </summary>
public static class HeroDrillCommand
{
    /// <summary>
    /// 校验请求绑定的是当前有效主题和英雄。
    /// </summary>
    /// <param name="theme">活动主题实例</param>
    /// <param name="args">客户端命令参数</param>
    /// <returns>合法英雄配置，非法时返回 null</returns>
    public static HeroDrillHeroConfig Validate(ThemeDisplay theme, DData args)
    {
        // Start and loop must equal the theme's current values, so a request built from an earlier
        // run of the activity is turned away.
        if (!HeroDrillRules.Available(theme)
            || theme.StartTime != args.QueryLong("start")
            || theme.Loops != args.QueryInt("loop"))
        {
            return null;
        }
        // The theme id maps to a hero group, and only heroes in that group count as valid.
        var mapping = HeroDrillRules.Mapping(theme.ID);
        foreach (var item in HeroDrillRules.Heroes(mapping.Group))
        {
            if (item.Id == args.QueryInt("hero"))
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// 返回客户端开页渲染需要的静态配置和玩家进度。
    /// </summary>
    /// <param name="theme">活动主题实例</param>
    /// <returns>英雄和任务快照</returns>
    public static DData Snapshot(ThemeDisplay theme)
    {
        // The header carries id, start and loop so the client can echo them back, as Validate
        // requires.
        var data = new DData("id", theme.ID, "start", theme.StartTime, "loop", theme.Loops, "end", theme.EndTime);
        var heroes = new List<DData>();
        foreach (var item in HeroDrillRules.Heroes(HeroDrillRules.Mapping(theme.ID).Group))
        {
            var row = new DData(item.GetReadOnlyData());
            // The bonus fields in each hero row are forced to zero before the row is sent.
            row.SetInt("BonusId1", 0);
            row.SetInt("BonusNum1", 0);
            // Per-player progress is added as mask and claimed next to the static hero config.
            row.SetInt("mask", HeroDrillRules.Mask(theme, item.Id));
            row.SetBoolean("claimed", HeroDrillRules.Claimed(theme, item.Id));
            var items = new List<DData>();
            // Each hero row gets its own list of task item configs under "items".
            foreach (var task in HeroDrillRules.Items(item.Id))
            {
                items.Add(new DData(task.GetReadOnlyData()));
            }
            row.Set("items", items);
            heroes.Add(row);
        }
        data.Set("heroes", heroes);
        return data;
    }
}
