/*
 * Each class here ties a fixed ushort MsgID to one static handler on a component system, and
 * passes that system the single shared component from SingleComponent<T>.Instance together with
 * the incoming DData. AInnerCommand subclasses override Handle and return an ETTask<DData>, so
 * they produce a reply payload. AInnerMessage subclasses override Process and return a plain
 * ETTask with no data. None of these classes keeps state of its own; everything lives in the
 * legion-war, red-packet and wild-roar components. The IDs used fall in three blocks: 7321–7326,
 * 7400–7415 and 17001–17005.
 */
using System;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 跨服战场集结点信息
    /// </summary>
    public class CMD_G2CS_ZONE_LEGIONWAR_GET_ENEMY_POINTS : AInnerCommand
    {
        /// <summary>
        /// 7323 is the key this command answers to; the handler never looks at args and forwards
        /// them untouched together with the component instance.
        /// </summary>
        public override ushort MsgID => 7323;

        /// <summary>
        /// The system method's task is returned as-is without awaiting, so the reply DData is
        /// exactly what that method completes with.
        /// </summary>
        public override ETTask<DData> Handle(DData args)
        {
            return ZoneLegionWarComponentSystem.CMD_G2CS_ZONE_LEGIONWAR_GET_ENEMY_POINTS(SingleComponent<ZoneLegionWarComponent>.Instance, args);
        }
    }
    
    /// <summary>
    /// 报名战场校验
    /// </summary>
    public class CMD_G2CS_ZONE_LEGIONWAR_BATTLE_CHECK : AInnerCommand
    {
        /// <summary>
        /// The battle check, balance and battle-list commands around this one share the same shape
        /// and differ only in ID and target method.
        /// </summary>
        public override ushort MsgID => 7324;

        public override ETTask<DData> Handle(DData args)
        {
            return ZoneLegionWarComponentSystem.CMD_G2CS_ZONE_LEGIONWAR_BATTLE_CHECK(SingleComponent<ZoneLegionWarComponent>.Instance, args);
        }
    }
    
    /// <summary>
    /// 报名战场结算
    /// </summary>
    public class CMD_G2CS_ZONE_LEGIONWAR_BATTLE_BALANCE : AInnerCommand
    {
        public override ushort MsgID => 7322;

        public override ETTask<DData> Handle(DData args)
        {
            return ZoneLegionWarComponentSystem.CMD_G2CS_ZONE_LEGIONWAR_BATTLE_BALANCE(SingleComponent<ZoneLegionWarComponent>.Instance, args);
        }
    }
    
    /// <summary>
    /// 跨服战场报名错误
    /// </summary>
    public class MSG_G2CS_ZONE_LEGIONWAR_BATTLE_ERROR : AInnerMessage
    {
        /// <summary>
        /// Being an AInnerMessage, this type's Process yields no DData, so no result is built for
        /// the sender here.
        /// </summary>
        public override ushort MsgID => 7325;

        protected override ETTask Process(DData args)
        {
            return ZoneLegionWarComponentSystem.MSG_G2CS_ZONE_LEGIONWAR_BATTLE_ERROR(SingleComponent<ZoneLegionWarComponent>.Instance, args);
        }
    }

    /// <summary>
    /// 7321 is the lowest ID in the legion-war block, though it is declared after 7322–7325.
    /// </summary>
    public class CMD_G2CS_ZONE_LEGIONWAR_GET_BATTLE_LIST_ZONE : AInnerCommand
    {
        public override ushort MsgID => 7321;

        public override ETTask<DData> Handle(DData args)
        {
            return ZoneLegionWarComponentSystem.CMD_G2CS_ZONE_LEGIONWAR_GET_BATTLE_LIST_ZONE(SingleComponent<ZoneLegionWarComponent>.Instance, args);
        }
    }

    /// <summary>
    /// 跨服军团战重置
    /// </summary>
    public class MSG_G2CS_ZONE_LEGIONWAR_RESET : AInnerMessage
    {
        public override ushort MsgID => 7326;

        /// <summary>
        /// Reset is a synchronous call, so the method is async only to fit the ETTask signature,
        /// and awaiting the already-completed task ends it at once.
        /// </summary>
        protected override async ETTask Process(DData args)
        {
            ZoneLegionWarComponentSystem.Reset(SingleComponent<ZoneLegionWarComponent>.Instance);
            await ETTask.CompletedTask;
        }
    }

    /// <summary>
    /// 同步红包变更
    /// </summary>
    public class MSG_CS2G_ZONE_RED_PACKET_SYNC : AInnerMessage
    {
        /// <summary>
        /// Unlike the other red-packet handlers, this one goes to RedPacketComponentSystem and its
        /// RedPacketComponent rather than the zone red-packet component.
        /// </summary>
        public override ushort MsgID => 17001;

        protected override ETTask Process(DData args)
        {
            return RedPacketComponentSystem.MSG_CS2G_ZONE_RED_PACKET_SYNC(SingleComponent<RedPacketComponent>.Instance, args);
        }
    }

    /// <summary>
    /// 发红包
    /// </summary>
    public class MSG_G2CS_ZONE_RED_PACKET_SEND : AInnerMessage
    {
        public override ushort MsgID => 17002;

        protected override ETTask Process(DData args)
        {
            return ZoneRedPacketComponentSystem.MSG_G2CS_ZONE_RED_PACKET_SEND(SingleComponent<ZoneRedPacketComponent>.Instance, args);
        }
    }

    /// <summary>
    /// 领取红包
    /// </summary>
    public class CMD_G2CS_ZONE_RED_PACKET_REWARD : AInnerCommand
    {
        /// <summary>
        /// Reward and list requests are commands because they return DData, while send and remove
        /// are messages without a result.
        /// </summary>
        public override ushort MsgID => 17003;

        public override ETTask<DData> Handle(DData args)
        {
            return ZoneRedPacketComponentSystem.CMD_G2CS_ZONE_RED_PACKET_REWARD(SingleComponent<ZoneRedPacketComponent>.Instance, args);
        }
    }

    /// <summary>
    /// 获取跨服红包列表
    /// </summary>
    public class CMD_G2CS_ZONE_RED_PACKET_GET_LIST : AInnerCommand
    {
        public override ushort MsgID => 17004;

        public override ETTask<DData> Handle(DData args)
        {
            return ZoneRedPacketComponentSystem.CMD_G2CS_ZONE_RED_PACKET_GET_LIST(SingleComponent<ZoneRedPacketComponent>.Instance, args);
        }
    }

    /// <summary>
    /// 移除红包
    /// </summary>
    public class MSG_CS2G_ZONE_RED_PACKET_REMOVE : AInnerMessage
    {
        public override ushort MsgID => 17005;

        protected override ETTask Process(DData args)
        {
            return ZoneRedPacketComponentSystem.MSG_CS2G_ZONE_RED_PACKET_REMOVE(SingleComponent<ZoneRedPacketComponent>.Instance, args);
        }
    }

    /// <summary>
    /// 进入任意门
    /// </summary>
    public class CMD_G2CS_ZONE_WILDROAR_JOIN : AInnerCommand
    {
        /// <summary>
        /// 7400–7403 and 7407 route to ZoneWildRoarComponentSystem; the remaining wild-roar IDs
        /// below route to WildRoarComponentSystem instead.
        /// </summary>
        public override ushort MsgID => 7400;

        public override ETTask<DData> Handle(DData args)
        {
            return ZoneWildRoarComponentSystem.CMD_G2CS_ZONE_WILDROAR_JOIN(SingleComponent<ZoneWildRoarComponent>.Instance, args);
        }
    }

    /// <summary>
    /// 游戏数据
    /// </summary>
    public class CMD_G2CS_WILDROAR_GAME_DATA : AInnerCommand
    {
        public override ushort MsgID => 7401;

        public override ETTask<DData> Handle(DData args)
        {
            return ZoneWildRoarComponentSystem.CMD_G2CS_WILDROAR_GAME_DATA(SingleComponent<ZoneWildRoarComponent>.Instance, args);
        }
    }

    public class CMD_G2CS_WILDROAR_USE_ITEM : AInnerCommand
    {
        public override ushort MsgID => 7402;

        public override ETTask<DData> Handle(DData args)
        {
            return ZoneWildRoarComponentSystem.CMD_G2CS_WILDROAR_USE_ITEM(SingleComponent<ZoneWildRoarComponent>.Instance, args);
        }
    }

    public class CMD_G2CS_WILDROAR_RESET : AInnerCommand
    {
        public override ushort MsgID => 7403;

        public override ETTask<DData> Handle(DData args)
        {
            return ZoneWildRoarComponentSystem.CMD_G2CS_WILDROAR_RESET(SingleComponent<ZoneWildRoarComponent>.Instance, args);
        }
    }

    /// <summary>
    /// Although the name starts with MSG, this type derives from AInnerCommand, so it returns a
    /// DData from WildRoarComponentSystem like the commands do.
    /// </summary>
    public class MSG_CS2G_WILDROAR_CLIENT : AInnerCommand
    {

        /// <summary>
        /// IDs 7404, 7405, 7408 and 7414 are not registered in this file.
        /// </summary>
        public override ushort MsgID => 7406;

        public override ETTask<DData> Handle(DData args)
        {
            return WildRoarComponentSystem.MSG_CS2G_WILDROAR_CLIENT(SingleComponent<WildRoarComponent>.Instance, args);
        }
    }    

    public class CMD_G2CS_ZONE_WILDROAR_EXIT : AInnerCommand
    {
        public override ushort MsgID => 7407;

        public override ETTask<DData> Handle(DData args)
        {
            return ZoneWildRoarComponentSystem.CMD_G2CS_ZONE_WILDROAR_EXIT(SingleComponent<ZoneWildRoarComponent>.Instance, args);
        }
    }

    public class CMD_CS2G_WILDROAR_JOIN_ALL : AInnerCommand
    {
        public override ushort MsgID => 7409;

        public override ETTask<DData> Handle(DData args)
        {
            return WildRoarComponentSystem.CMD_CS2G_WILDROAR_JOIN_ALL(SingleComponent<WildRoarComponent>.Instance, args);
        }
    }

    public class CMD_CS2G_WILDROAR_INHERIT : AInnerCommand
    {
        public override ushort MsgID => 7410;

        public override ETTask<DData> Handle(DData args)
        {
            return WildRoarComponentSystem.CMD_CS2G_WILDROAR_INHERIT(SingleComponent<WildRoarComponent>.Instance, args);
        }
    }

    /// <summary>
    /// 7411 and 7412 are commands on WildRoarComponent, while 7413 below reaches the same component
    /// as a message with no result.
    /// </summary>
    public class CMD_G2G_WILDROAR_SET_JOIN_DATE : AInnerCommand
    {
        public override ushort MsgID => 7411;

        public override ETTask<DData> Handle(DData args)
        {
            return WildRoarComponentSystem.CMD_G2G_WILDROAR_SET_JOIN_DATE(SingleComponent<WildRoarComponent>.Instance, args);
        }
    }

    public class CMD_G2G_WILDROAR_SET_EXIT_DATE : AInnerCommand
    {
        public override ushort MsgID => 7412;

        public override ETTask<DData> Handle(DData args)
        {
            return WildRoarComponentSystem.CMD_G2G_WILDROAR_SET_EXIT_DATE(SingleComponent<WildRoarComponent>.Instance, args);
        }
    }

    public class MSG_CS2G_WILDROAR_SET_JOIN_DATE : AInnerMessage
    {
        public override ushort MsgID => 7413;

        protected override ETTask Process(DData args)
        {
            return WildRoarComponentSystem.MSG_CS2G_WILDROAR_SET_JOIN_DATE(SingleComponent<WildRoarComponent>.Instance, args);
        }
    }

    public class MSG_CS2G_WILD_ROAR_ITEM_LOG : AInnerMessage
    {
        public override ushort MsgID => 7415;

        protected override ETTask Process(DData args)
        {
            // Unlike every other handler here, this one unpacks args itself: strings under
            // "legion" and "des" and an int under "i", passed with null, null and 0 as the second
            // arguments, go straight into AddWildRoarItemLog.
            return WildRoarComponentSystem.AddWildRoarItemLog(SingleComponent<WildRoarComponent>.Instance, args.QueryString("legion", null), args.QueryString("des", null), args.QueryInt("i", 0));
        }
    }
}
