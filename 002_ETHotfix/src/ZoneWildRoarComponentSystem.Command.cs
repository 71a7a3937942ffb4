using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class ZoneWildRoarComponentAwakeSystem : AwakeSystem<ZoneWildRoarComponent>
    {
        public override void Awake(ZoneWildRoarComponent self)
        {
            self.Init().Coroutine();
        }
    }

    /// <summary>
    /// The zone's wild roar race, as its game servers ask it (the cross branches of
    /// WildRoarComponentSystem): the racing legions of every dist, their members, and the race items
    /// used on them, kept as a dist keeps its own race (a buff's rate stacks per copy, as AddBuff does).
    /// </summary>
    public static partial class ZoneWildRoarComponentSystem
    {
        public static async ETTask Init(this ZoneWildRoarComponent self)
        {
            self.Data = await GameplayDomain.Create<ZoneWildRoarData>();
        }

        /// <summary>
        /// A player ("p") joins its legion's ("guid") race; the legion comes in with its name, icon
        /// and dist the first time. Answers "j" when the player joined.
        /// </summary>
        public static async ETTask<DData> CMD_G2CS_ZONE_WILDROAR_JOIN(this ZoneWildRoarComponent self, DData args)
        {
            if (self.Data == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            string guid = args.QueryString("guid");
            string player = args.QueryString("p");
            WildRoarLegion legion = self.Data.Legions.GetLegion(guid);
            if (legion == null)
            {
                legion = self.Data.Legions.New(guid, new DData("name", args.QueryString("n"), "icon", args.QueryInt("i"), "dist", args.QueryInt("d"))) as WildRoarLegion;
                legion.Members = new List<string>();
            }
            if (legion.CheckJoin(player))
            {
                return ResponseUtil.CommonError("Legion_WildRoar_In_Join");
            }
            List<string> members = legion.Members ?? new List<string>();
            members.Add(player);
            legion.Members = members;
            legion.JoinPlayer += 1;
            await self.Data.SaveAsync();
            return new DData("j", true);
        }

        /// <summary>
        /// Every racing legion, as the client sees it.
        /// </summary>
        public static async ETTask<DData> CMD_G2CS_WILDROAR_GAME_DATA(this ZoneWildRoarComponent self, DData args)
        {
            await ETTask.CompletedTask;
            List<DData> list = new List<DData>();
            foreach (WildRoarLegion legion in self.Data?.Legions.Values ?? new List<DEntity>())
            {
                list.Add(legion.GetData());
            }
            return new DData("list", list);
        }

        /// <summary>
        /// A player ("p" of legion "pg") uses a race item ("i") on its target, picked by the item's
        /// type as the dist picks it: 1 the leading legion (not its own), 2 and 4 the legion named
        /// ("guid"), 3 its own. Answers "j" when the item took effect (the dist then takes the item).
        /// </summary>
        public static async ETTask<DData> CMD_G2CS_WILDROAR_USE_ITEM(this ZoneWildRoarComponent self, DData args)
        {
            WildRoarItemConfig config = WildRoarItemConfigCategory.Instance.Get(args.QueryInt("i"));
            WildRoarLegion legion = self.Data?.Legions.GetLegion(args.QueryString("pg"));
            if (config == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            if (legion == null || !legion.CheckJoin(args.QueryString("p")))
            {
                return ResponseUtil.CommonError("Legion_NotJoin");
            }

            long now = DateMgr.Game.Now;
            WildRoarLegion target = config.Type switch
            {
                1 => self.Data.Legions.GetLegionTopOne(now),
                3 => legion,
                _ => self.Data.Legions.GetLegion(args.QueryString("guid")),
            };
            if (config.Type == 1 && target == legion)
            {
                return ResponseUtil.CommonError("Legion_WildRoar_Target_Chagne");
            }
            if (target == null)
            {
                return ResponseUtil.CommonError("Legion_WildRoar_No_Target");
            }
            if (config.MaxUse > 0 && target.GetItemUseUpperLimit(config.Id) >= config.MaxUse)
            {
                return ResponseUtil.CommonError("Legion_WildRoar_Use_Limitation");
            }

            if (config.Type == 4)
            {
                if (target.JoinPlayer == 0)
                {
                    return ResponseUtil.CommonError("Legion_WildRoar_Join_No_JoinPlayer");
                }
                target.JoinPlayer -= 1;
            }
            else
            {
                DData buffs = target.Buffs ?? new DData();
                DData buff = buffs.QueryData(config.Id.ToString()) ?? new DData();
                List<long> sq = buff.QueryLongList("sq") ?? new List<long>();
                sq.Add(now + config.Time);
                buffs.Set(config.Id.ToString(), new DData("a", config.Value * sq.Count, "num", sq.Count, "sq", sq, "ba", config.Value));
                target.Buffs = buffs;
            }
            await self.Data.SaveAsync();
            return new DData("j", true, "target", target.Guid);
        }

        /// <summary>
        /// The race's day is over: its legions go.
        /// </summary>
        public static async ETTask<DData> CMD_G2CS_WILDROAR_RESET(this ZoneWildRoarComponent self, DData args)
        {
            if (self.Data != null)
            {
                self.Data.Legions.Clear();
                await self.Data.SaveAsync();
            }
            return ResponseUtil.Success;
        }

        /// <summary>
        /// A player ("p") leaves its legion's ("guid") race. Answers "e" when it was racing.
        /// </summary>
        public static async ETTask<DData> CMD_G2CS_ZONE_WILDROAR_EXIT(this ZoneWildRoarComponent self, DData args)
        {
            WildRoarLegion legion = self.Data?.Legions.GetLegion(args.QueryString("guid"));
            string player = args.QueryString("p");
            if (legion == null || !legion.CheckJoin(player))
            {
                return new DData("e", false);
            }
            List<string> members = legion.Members;
            members.Remove(player);
            legion.Members = members;
            if (legion.JoinPlayer > 0)
            {
                legion.JoinPlayer -= 1;
            }
            await self.Data.SaveAsync();
            return new DData("e", true);
        }
    }
}
