/*
 * GM command that resets or adjusts a role's activities, themes and theme rankings, chosen by the
 * integer type argument. Types 1 to 4 act on the local role and rank data, and type 5 forwards the
 * request to area service 2. Types 6 and 7 walk the top records of rank 1001 and send lucky-code
 * exchange requests per record, to area 2 or to the zone. Those forwarded requests come back into
 * this same class: ProcessArea handles types 5 and 6 through the receiving service's
 * AreaThemeServiceProxy, and ProcessZone handles type 7 through ZoneThemeComponent. Any other type
 * reaching those two methods just returns success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    [GM(GMType.ROLE, Op.DEBUG)]
    public class activity_oper : IGMCommand
    {
        public override async ETTask<DData> Handle(Player player, DData args)
        {
            var type = args.QueryInt("type");
            if (type == 1)
            {
                var actId = args.QueryInt("id");
                if (actId > 0)
                {
                    // Activity keys are the activity id as a string, which is why the bulk branch
                    // below can int.Parse each key back into an id.
                    var keyId = actId.ToString();
                    // Removing the activity first lets Refresh rebuild it for the role, and
                    // SendChanged then reports the change for that key.
                    player.Role.RemoveActivity(keyId);
                    SingleComponent<ActivityComponent>.Instance.Refresh(player.Role, actId);
                    player.Activities.SendChanged(keyId);
                }
                else
                {
                    // Keys are copied to an array first so the loop is not enumerating
                    // Role.Activities while entries are being removed from it.
                    var keys = player.Role.Activities.Keys.ToArray();
                    foreach (var key in keys)
                    {
                        player.Role.RemoveActivity(key);
                        SingleComponent<ActivityComponent>.Instance.Refresh(player.Role, int.Parse(key));
                        player.Activities.SendChanged(key);
                    }
                }
            }
            else if (type == 2)
            {
                var themeId = args.QueryInt("id");
                if (themeId > 0)
                {
                    var actTheme = player.Role.GetTheme(themeId);
                    if(actTheme != null)
                    {
                        // The theme is removed only if the role has it, but Refresh runs for the
                        // id either way.
                        player.Role.RemoveTheme(actTheme);
                    }
                    SingleComponent<ThemeComponent>.Instance.Refresh(player.Role, themeId);
                }
                else
                {
                    var values =  player.Role.Themes.Values.ToArray();
                    foreach (Theme value in values)
                    {
                        player.Role.RemoveTheme(value);
                        SingleComponent<ThemeComponent>.Instance.Refresh(player.Role, value.ID);
                    }
                    // A full reset also clears the Charge entries named by each week-card config's
                    // Balance and DeadLine. It then sends type 2 to the zone, which ProcessZone
                    // answers with plain success.
                    foreach(var config in ThemeWeekCardConfigCategory.Instance.Values)
                    {
                        player.Role.Charge.Remove(config.Balance);
                        player.Role.Charge.Remove(config.DeadLine);
                    }
                    await SingleComponent<DebugComponent>.Instance.SendZone("activity_oper", new DData("type", 2));
                }
            }
            else if (type == 3)
            {
                var num = args.QueryInt("num");
                foreach (var config in ThemesConfigCategory.Instance.Values)
                {
                    // Only themes whose config ThemeId is 13 are touched, and only if the role
                    // already has them; num is added to each as progress through the ThemeRush
                    // module.
                    if (config.ThemeId == 13)
                    {
                        var theme = player.Role.GetTheme(config.Id);
                        if (theme != null)
                        {
                            var module = SingleComponent<ThemeComponent>.Instance.GetModule<ThemeRushModule>("ThemeRush");
                            module.AddProgress(theme, num);
                        }
                    }
                }
            }
            else if (type == 4)
            {
                var themeId = args.QueryInt("id");
                if (themeId > 0)
                {
                    var actTheme = player.Role.GetTheme(themeId);
                    // Themes with ThemeId 144 keep one ranking per step. The seven keys from
                    // GetStepTime(StartTime, 0 to 6) are dropped one by one, skipping any step
                    // with no rank handler; every other theme goes through DropRank.
                    if (actTheme != null && actTheme.GetConfig().ThemeId == 144)
                    {
                        for (int i = 0; i < 7; i++)
                        {
                            var key = actTheme.GetConfig().GetStepTime(actTheme.StartTime, i);
                            var handler = SingleComponent<ThemeComponent>.Instance.GetRankHandler(themeId);
                            if(handler != null)
                                Api.Rank.Drop(handler.RankType, themeId, key);
                        }

                    }
                    else
                    {
                        SingleComponent<ThemeComponent>.Instance.DropRank(themeId);
                    }

                }
                else
                {
                    SingleComponent<ThemeComponent>.Instance.DropRank();
                }
                // This drop runs on every type 4 call, whatever id was given.
                Api.Rank.Drop(27, 0);
            }
            else if(type == 5)
            {
                // The area's reply is returned directly instead of the generic success.
                var send = await SingleComponent<DebugComponent>.Instance.SendArea(2, "activity_oper", args);
                return send;
            }
            else if (type == 6)
            {
                var lst = ThemesConfigCategory.Instance.GetThemeList(205);
                if(lst != null)
                {
                    // num caps how many top records are read, 1000 by default. Each record sends
                    // three identical requests, so num=10 sends 30 requests per open theme.
                    var num = args.QueryInt("num", 1000);
                    foreach (var config in lst)
                    {
                        var handler = SingleComponent<ThemeComponent>.Instance.GetHandler(config.Id);
                        if (handler.IsOpening())
                        {
                            var topRecords = await Api.Rank.QueryTopRecordsAsync(1001, num);
                            if (topRecords != null)
                            {
                                foreach (var record in topRecords)
                                {
                                    {
                                        var times = 3;
                                        var data = new DData("type", 6, "id", config.Id, "role", RadixHelper.UID(record.Guid));
                                        while (times-- > 0) { await SingleComponent<DebugComponent>.Instance.SendArea(2, "activity_oper", data); }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if (type == 7)
            {
                var lst = ThemesConfigCategory.Instance.GetThemeList(216);
                if (lst != null)
                {
                    // Same as type 6, but the requests go to the zone and end up in ProcessZone.
                    var num = args.QueryInt("num", 1000);
                    foreach (var config in lst)
                    {
                        var handler = SingleComponent<ThemeComponent>.Instance.GetHandler(config.Id);
                        if (handler.IsOpening())
                        {
                            var topRecords = await Api.Rank.QueryTopRecordsAsync(1001, num);
                            if (topRecords != null)
                            {
                                foreach (var record in topRecords)
                                {
                                    {
                                        var times = 3;
                                        var data = new DData("type", 7, "id", config.Id, "role", RadixHelper.UID(record.Guid));
                                        while (times-- > 0) { await SingleComponent<DebugComponent>.Instance.SendZone("activity_oper", data); }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return ResponseUtil.Success;
        }
        public override async ETTask<DData> ProcessZone(DData args)
        {
            var type = args.QueryInt("type");
            if (type == 7)
            {
                // Only type 7 is acted on here.
                return await SingleComponent<ZoneThemeComponent>.Instance.CMD_G2CS_ZONE_LUCKY_CODE_EXCHANGE(args);
            }     
            return ResponseUtil.Success;
        }
        public override async ETTask<DData> ProcessArea(PlayServiceConfig service, DData args)
        {
            var type = args.QueryInt("type");
            if (type == 5)
            {
                var proxy = SingleComponent<AreaPlayServiceComponent>.Instance.GetProxy<AreaThemeServiceProxy>(service.Id);
                if (proxy != null)
                {
                    var id = args.QueryInt("id");
                    // An id of zero or less resets the whole area theme service; a positive id
                    // resets just that theme.
                    if (id <= 0)
                    {
                        await proxy.ResetAsync();
                    }
                    else
                    {
                        await proxy.ResetAsync(id);
                    }
                }
            }
            else if (type == 6)
            {
                var proxy = SingleComponent<AreaPlayServiceComponent>.Instance.GetProxy<AreaThemeServiceProxy>(service.Id);
                // The args from type 6 (theme id and role UID) go to the proxy's lucky-code
                // exchange, and its reply is returned as is.
                var result = await proxy.CMD_G2AS_AREA_LUCKY_CODE_EXCHANGE(args);
                return result;
            }
            return ResponseUtil.Success;
        }

    }
}
