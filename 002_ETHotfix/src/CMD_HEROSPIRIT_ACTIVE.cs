/*
 * Maps each hero spirit message id to a command class. Every command hands the player and the raw
 * arguments to the method of the same name on the player's HeroSpiritContainer. The container does
 * all the validation, state changes and response building. The classes here only choose which
 * method the id reaches.
 */
#region

using ETModel;

#endregion

namespace ETHotfix
{
    /// <summary>
    /// 英魂激活
    /// </summary>
    public class CMD_HEROSPIRIT_ACTIVE : RoleCommand
    {
        /// <summary>
        /// Ids 9220 to 9227 cover activation, star, wish, skill awakening, washing, chapter reset
        /// and the two draw commands.
        /// </summary>
        public override ushort GetMsgID()
        {
            return 9220;
        }

        /// <summary>
        /// This method is not async; it returns the container's task as is, so errors and results
        /// come back unchanged.
        /// </summary>
        public override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            return player.HeroSpiritContainer.CMD_HEROSPIRIT_ACTIVE(player, args);
        }
    }

    /// <summary>
    /// 增加英魂星级
    /// </summary>
    public class CMD_HEROSPIRIT_STAR : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 9221;
        }

        /// <summary>
        /// The arguments are forwarded as received; any fields the star upgrade needs are read
        /// inside the container.
        /// </summary>
        public override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            return player.HeroSpiritContainer.CMD_HEROSPIRIT_STAR(player, args);
        }
    }

    /// <summary>
    /// 英魂祝福
    /// </summary>
    public class CMD_HEROSPIRIT_WISH : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 9222;
        }

        /// <summary>
        /// The container method also decides the wish response and its error codes.
        /// </summary>
        public override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            return player.HeroSpiritContainer.CMD_HEROSPIRIT_WISH(player, args);
        }
    }

    /// <summary>
    /// 英魂技能觉醒升级
    /// </summary>
    public class CMD_HEROSPIRIT_SKILL_AWAKE : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 9223;
        }

        /// <summary>
        /// Skill awakening is routed the same way, with no checks of its own at this level.
        /// </summary>
        public override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            return player.HeroSpiritContainer.CMD_HEROSPIRIT_SKILL_AWAKE(player, args);
        }
    }

    /// <summary>
    /// 英魂洗练
    /// </summary>
    public class CMD_HEROSPIRIT_RESET : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 9224;
        }

        /// <summary>
        /// Washing goes straight to the container, so every cost and randomness is handled there.
        /// </summary>
        public override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            return player.HeroSpiritContainer.CMD_HEROSPIRIT_RESET(player, args);
        }
    }

    /// <summary>
    /// 英魂章节重置
    /// </summary>
    public class CMD_HEROSPIRIT_RESET_CHAPTER : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 9225;
        }

        /// <summary>
        /// Chapter reset uses the same player instance for both the container lookup and the call
        /// argument.
        /// </summary>
        public override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            return player.HeroSpiritContainer.CMD_HEROSPIRIT_RESET_CHAPTER(player, args);
        }
    }
    
    /// <summary>
    /// 英魂单抽
    /// </summary>
    public class CMD_HEROSPIRIT_DRAW: RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 9226;
        }

        /// <summary>
        /// The single draw is dispatched here; the accumulated draw reward has its own id, 9227.
        /// </summary>
        public override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            return player.HeroSpiritContainer.CMD_HEROSPIRIT_DRAW(player, args);
        }
    }

    /// <summary>
    /// 英魂累计抽取
    /// </summary>
    public class CMD_HEROSPIRIT_DRAW_ACCU: RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 9227;
        }

        public override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            return player.HeroSpiritContainer.CMD_HEROSPIRIT_DRAW_ACCU(player, args);
        }
    }

    /// <summary>
    /// 英魂套系切换
    /// </summary>
    public class CMD_HEROSPIRIT_PLAN_SWITCH : RoleCommand
    {
        /// <summary>
        /// Ids 9230 to 9237 form the plan group: switching, renaming, attribute order and disable,
        /// plan reset, update, update-all and chapter config.
        /// </summary>
        public override ushort GetMsgID()
        {
            return 9230;
        }

        public override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            return player.HeroSpiritContainer.CMD_HEROSPIRIT_PLAN_SWITCH(player, args);
        }
    }

    /// <summary>
    /// 英魂套系重命名
    /// </summary>
    public class CMD_HEROSPIRIT_PLAN_RENAME : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 9231;
        }

        public override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            return player.HeroSpiritContainer.CMD_HEROSPIRIT_PLAN_RENAME(player, args);
        }
    }

    /// <summary>
    /// 英魂属性顺序
    /// </summary>
    public class CMD_HEROSPIRIT_PLAN_ATTR_ORDER : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 9232;
        }

        /// <summary>
        /// Attribute ordering and attribute disabling use separate ids and separate container
        /// methods.
        /// </summary>
        public override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            return player.HeroSpiritContainer.CMD_HEROSPIRIT_PLAN_ATTR_ORDER(player, args);
        }
    }

    /// <summary>
    /// 英魂属性禁用
    /// </summary>
    public class CMD_HEROSPIRIT_PLAN_ATTR_DISABLE : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 9233;
        }

        public override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            return player.HeroSpiritContainer.CMD_HEROSPIRIT_PLAN_ATTR_DISABLE(player, args);
        }
    }

    /// <summary>
    /// 英魂洗练重置
    /// </summary>
    public class CMD_HEROSPIRIT_PLAN_RESET : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 9234;
        }

        public override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            return player.HeroSpiritContainer.CMD_HEROSPIRIT_PLAN_RESET(player, args);
        }
    }

    /// <summary>
    /// 英魂洗练方案更新
    /// </summary>
    public class CMD_HEROSPIRIT_PLAN_UPDATE : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 9235;
        }

        public override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            // A single plan update and the one-click update of all plans go to different container
            // methods.
            return player.HeroSpiritContainer.CMD_HEROSPIRIT_PLAN_UPDATE(player, args);
        }
    }

    /// <summary>
    /// 一键英魂洗练方案更新
    /// </summary>
    public class CMD_HEROSPIRIT_PLAN_UPDATEALL : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 9236;
        }

        public override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            return player.HeroSpiritContainer.CMD_HEROSPIRIT_PLAN_UPDATEALL(player, args);
        }
    }

    /// <summary>
    /// 英魂章节配置
    /// </summary>
    public class CMD_HEROSPIRIT_PLAN_CHAPTERCONFIG : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 9237;
        }

        public override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            // The chapter config query is dispatched like the mutating commands, through the same
            // container.
            return player.HeroSpiritContainer.CMD_HEROSPIRIT_PLAN_CHAPTERCONFIG(player, args);
        }
    }
}
