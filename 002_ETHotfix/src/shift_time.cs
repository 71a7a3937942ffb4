/*
 * A Level 4 GM command that shifts, sets, scales or resets time, choosing its scope by the numeric
 * "type". Handle changes the open day (1) or the role's creation time (2) locally. It sends zone,
 * area and manager types by name through DebugComponent, and hands all other types to ProcessDist
 * on this server. ProcessDist, ProcessZone, ProcessArea and Process share one rule on "value":
 * zero or less resets, "scale" sets a scale, "set" sets an absolute shift, and anything else adds
 * to the shift. Some types save state using a "close" flag, and some return a text report.
 */
using System.Text;
using ETModel;

namespace ETHotfix
{
    public class shift_time: IGMCommand
    {
        public override int Level => 4;

        public override async ETTask<DData> Handle(Player player, DData args)
        {
            int type = args.QueryInt("type");

            switch (type)
            {
                
                case 1: //重置开服时间  value  开服第几天
                {
                    // Refuses while the game clock's day start differs from local time, because
                    // the new open time is computed from the game clock's day start.
                    if(DateMgr.Local.GetDayStartTime()!=DateMgr.Game.GetDayStartTime())
                        return ResponseUtil.CommonError("当前处于时间加速中，请先重置时间");
                    // The value is 1-based. Value 1 sets the open time to today's day start, and
                    // value 3 gives day 2, which is today's start minus 2 × 86400 seconds.
                    int day = args.QueryInt("value") - 1;
                    await ServerStateComponentSystem.SetOpenTime(SingleComponent<ServerStateComponent>.Instance,
                        DateMgr.Game.GetDayStartTime() - (day * 86400));

                    // Logs App.OpenDayTime after the await, formatted by the game clock.
                    Log.Info("当前服务器开服时间为：" + DateMgr.Game.GetTimeDesc(App.OpenDayTime, "yyyyMMddHHmmss"));
                    return ResponseUtil.Success;
                }
                case 2://修改注册时间 value  时间戳
                {
                    // The raw timestamp from "value" is stored as-is, with no range check.
                    player.Role.CreateTime= args.QueryLong("value");
                    player.Role.LogInfo("创号时间调整为：" + player.Role.CreateTimeDesc);
                    return ResponseUtil.Success;
                }
                case 933:
                case 998:
                case 999:
                {
                    // Zone types go out as a "shift_time" command, and the remote response is
                    // returned unchanged.
                    var rsp = await SingleComponent<DebugComponent>.Instance.SendZone("shift_time", args);
                    return rsp;
                }
                case 693:
                case 698:
                case 699:
                {
                    // The target area service is chosen by the "service" argument.
                    var rsp = await SingleComponent<DebugComponent>.Instance.SendArea(args.QueryInt("service"), "shift_time", args);
                    return rsp;
                }
                case 333:
                case 399:
                {
                    var rsp = await SingleComponent<DebugComponent>.Instance.SendManager("shift_time", args);
                    return rsp;
                }
                default:
                {
                    // Any type not matched above, including 33 and 697, is handled on this server.
                    var rsp = await ProcessDist(args);
                    return rsp;
                }
            }
        
        }

        /// <summary>
        /// 33 saves time state using "close", and 697 returns the service report. Every other type
        /// applies the value rule.
        /// </summary>
        public override async ETTask<DData> ProcessDist(DData args)
        {
            int type = args.QueryInt("type");

            switch (type)
            {
                case 33:
                {
                    SingleComponent<DebugComponent>.Instance.SaveTime(args.QueryBoolean("close"));
                    return ResponseUtil.Success;
                }
                case 697:
                {
                    // 当前状态
                    return BuildServiceData();
                }
                default:
                {
                    
                    int value = args.QueryInt("value");
                    // The checks run in the order reset, scale, set, add. So a value of 0 resets
                    // even when "scale" or "set" is true, and "scale" takes priority over "set".
                    if (value <= 0)
                    {
                        DData rsp = await SingleComponent<DebugComponent>.Instance.ResetTime();
                        return rsp;
                    }
                  
                    if (args.QueryBoolean("scale"))
                    {
                        DData rsp = await SingleComponent<DebugComponent>.Instance.SetTimeScale(value);
                        return rsp;
                    }

                    if (args.QueryBoolean("set"))
                    {
                        DData rsp = await SingleComponent<DebugComponent>.Instance.SetShiftTime(value);
                        return rsp;
                    }

                    DData response = await SingleComponent<DebugComponent>.Instance.AddShiftTime(value);
                    return response;
                }
            }
        }

        /// <summary>
        /// Uses the same order of checks as ProcessDist, but the zone setters are called without
        /// await and without using their results. Success is returned after any of them.
        /// </summary>
        public override async ETTask<DData> ProcessZone(DData args)
        {
            int type = args.QueryInt("type");

            switch (type)
            {
                // Saves zone time state using the "close" flag; 998 returns the zone report
                // instead.
                case 933:
                {
                    SingleComponent<DebugComponent>.Instance.SaveZoneTime(args.QueryBoolean("close"));
                    return ResponseUtil.Success;
                }
                case 998:
                {
                    // 当前战区状态
                    return BuildZoneData();
                }
                default:
                {
                    
                    int value = args.QueryInt("value");
                    if (value <= 0)
                    {
                        SingleComponent<DebugComponent>.Instance.ResetZoneTime();
                    }
                    else if (args.QueryBoolean("scale"))
                    {
                        SingleComponent<DebugComponent>.Instance.SetZoneTimeScale(value);
                    }else if (args.QueryBoolean("set"))
                    {
                        SingleComponent<DebugComponent>.Instance.SetZoneShiftTime(value);
                    }
                    else
                    {
                        SingleComponent<DebugComponent>.Instance.AddZoneShiftTime(value);
                    }

                    return ResponseUtil.Success;
                }
            }
        }

        
        /// <summary>
        /// Mirrors ProcessZone for one play service: 633 saves that service's time state, 698
        /// returns its report, and other types apply the value rule to the service passed in.
        /// </summary>
        public override async ETTask<DData> ProcessArea(PlayServiceConfig service, DData args)
        {
            int type = args.QueryInt("type");

            switch (type)
            {
                case 633:
                {
                    SingleComponent<DebugComponent>.Instance.SaveAreaTime(service,args.QueryBoolean("close"));
                    return ResponseUtil.Success;
                }
                case 698:
                {
                    // 当前大区状态
                    return BuildAreaData(service);
                }
                default:
                {
                    
                    int value = args.QueryInt("value");
                    if (value <= 0)
                    {
                        SingleComponent<DebugComponent>.Instance.ResetAreaTime(service);
                    }
                    else if (args.QueryBoolean("scale"))
                    {
                        SingleComponent<DebugComponent>.Instance.SetAreaTimeScale(service, value);
                    }
                    else if (args.QueryBoolean("set"))
                    {
                        SingleComponent<DebugComponent>.Instance.SetAreaShiftTime(service, value);
                    }
                    else
                    {
                        SingleComponent<DebugComponent>.Instance.AddAreaShiftTime(service, value);
                    }
                        
                    return ResponseUtil.Success;
                }
            }
        }
      
        /// <summary>
        /// Handles all-scope time. Type 333 saves state using "close". Any other type, such as 399,
        /// applies the value rule, awaits the DebugComponent call and returns its response.
        /// </summary>
        public override async ETTask<DData> Process(DData args)
        {
            int type = args.QueryInt("type");
            
            if (type == 333)
            {
                SingleComponent<DebugComponent>.Instance.SaveTime(args.QueryBoolean("close"));
                return ResponseUtil.Success;
            }

            int value = args.QueryInt("value");
            if (value <= 0)
            {
                DData rsp = await SingleComponent<DebugComponent>.Instance.ResetAllTime();
                return rsp;
            }
                  
            if (args.QueryBoolean("scale"))
            {
                DData rsp = await SingleComponent<DebugComponent>.Instance.SetAllTimeScale(value);
                return rsp;
            }

            if (args.QueryBoolean("set"))
            {
                DData rsp = await SingleComponent<DebugComponent>.Instance.SetAllShiftTime(value);
                return rsp;
            }

            DData response = await SingleComponent<DebugComponent>.Instance.AddAllShiftTime(value);
            return response;
        }
        
       

        /// <summary>
        /// Builds a text report with the cross-server id, the current game time, and one "id：name"
        /// line per server in the cross-server config.
        /// </summary>
        private DData BuildZoneData()
        {
            var CrossServerConfig = App.Config.CrossServer;
            StringBuilder content = new StringBuilder();
            content.AppendLine($"当前战区id：{CrossServerConfig.Id}");
            content.AppendLine($"当前战区时间：{DateMgr.Game.NowFormat}");
            content.AppendLine($"包含区组：");
            foreach (var distConfigItem in CrossServerConfig.Servers.Values)
            {
                content.AppendLine($"{distConfigItem.Id}：{distConfigItem.Name}");
            }
            return new DData("content", content.ToString());
        }
        
        /// <summary>
        /// Builds a text report with the play type name, the area id, the current game time, and
        /// one "id：name" line per dist config of the service.
        /// </summary>
        private DData BuildAreaData(PlayServiceConfig service)
        {
            StringBuilder content = new StringBuilder();
            content.AppendLine($"玩法类型：{PlayServiceType.GetName(service.Service)}");
            content.AppendLine($"当前大区id：{service.Area.Id}");
            content.AppendLine($"当前大区时间：{DateMgr.Game.NowFormat}");
            content.AppendLine($"包含区组：");
            foreach (var distConfigItem in service.DistConfigs)
            {
                content.AppendLine($"{distConfigItem.Id}：{distConfigItem.Name}");
            }
            return new DData("content", content.ToString());
        }

        /// <summary>
        /// Lists one row per play-service proxy: area id, service and service name. Negative
        /// alignment widths left-justify each column.
        /// </summary>
        private DData BuildServiceData()
        {
            StringBuilder content = new StringBuilder();
            content.AppendFormat("{0,-5}{1,-6}{2}", "服务器","玩法类型","玩法名称");
            content.AppendLine();
            foreach (var proxy in SingleComponent<PlayServiceComponent>.Instance.Proxys.Values)
            {
                var server = proxy.Config.Area;
                content.AppendLine($"{server.Id,-10}{proxy.Service,-12}{PlayServiceType.GetName(proxy.Service)}");
            }
                
            return new DData("content", content.ToString());
        }
    }
}
