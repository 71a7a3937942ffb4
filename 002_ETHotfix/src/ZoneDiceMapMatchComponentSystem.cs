using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class ZoneDiceMapMatchComponentAwakeSystem : AwakeSystem<ZoneDiceMapMatchComponent>
    {
        public override void Awake(ZoneDiceMapMatchComponent self)
        {
            self.Init().Coroutine();
        }
    }

    /// <summary>
    /// 掷骰玩法-对战赛 on the zone: the players of its game servers put themselves on the match list
    /// (UPDATE_PLAYER), ask for opponents (GET_MATCH), pick one (SELECT_MATCH) and leave the match when
    /// it is over (FINISH_MATCH). How many opponents are offered is not in any file (guessed: 3).
    /// </summary>
    public static class ZoneDiceMapMatchComponentSystem
    {
        private const int MatchCount = 3;

        public static async ETTask Init(this ZoneDiceMapMatchComponent self)
        {
            self.Data = await GameplayDomain.Create<ZoneDiceMapMatch>();
        }

        /// <summary>
        /// A player's match data (guid, data, dist) is put on the list or brought up to date.
        /// </summary>
        public static async ETTask MSG_G2CS_ZONE_DICEMAP_UPDATE_PLAYER(this ZoneDiceMapMatchComponent self, DData args)
        {
            string guid = args.QueryString("guid");
            if (self.Data == null || string.IsNullOrEmpty(guid))
            {
                return;
            }
            DData player = args.QueryData("data") ?? new DData();
            player.Set("dist", args.QueryInt("dist"));
            string matched = self.Data.Players.GetData(guid)?.QueryString("m");
            if (matched != null)
            {
                player.Set("m", matched);
            }
            self.Data.Players.SetData(guid, player);
            await self.Data.SaveAsync();
        }

        /// <summary>
        /// Up to MatchCount other players on the list who are not in a match, each with its guid.
        /// </summary>
        public static async ETTask<DData> CMD_G2CS_ZONE_DICEMAP_GET_MATCH(this ZoneDiceMapMatchComponent self, DData args)
        {
            string guid = args.QueryString("guid");
            if (self.Data?.Players.GetData(guid) == null)
            {
                return ResponseUtil.CommonError(ErrType.DiceMap_Node_Error);
            }
            List<DData> list = new List<DData>();
            foreach (var pair in self.Data.Players.GetReadOnlyData())
            {
                DData player = pair.Value as DData;
                if (pair.Key == guid || player == null || player.ContainsKey("m"))
                {
                    continue;
                }
                list.Add(new DData("guid", pair.Key, "data", player));
                if (list.Count >= MatchCount)
                {
                    break;
                }
            }
            await ETTask.CompletedTask;
            return new DData("list", list);
        }

        /// <summary>
        /// The player picks its opponent ("target"): both are in the match until it is finished.
        /// </summary>
        public static async ETTask<DData> CMD_G2CS_ZONE_DICEMAP_SELECT_MATCH(this ZoneDiceMapMatchComponent self, DData args)
        {
            string guid = args.QueryString("guid");
            string target = args.QueryString("target");
            DData me = self.Data?.Players.GetData(guid);
            DData enemy = guid == target ? null : self.Data?.Players.GetData(target);
            if (me == null || enemy == null || me.ContainsKey("m") || enemy.ContainsKey("m"))
            {
                return ResponseUtil.CommonError(ErrType.DiceMap_Node_Error);
            }
            me.Set("m", target);
            enemy.Set("m", guid);
            self.Data.Players.SetData(guid, me);
            self.Data.Players.SetData(target, enemy);
            await self.Data.SaveAsync();
            return new DData("guid", target, "data", enemy);
        }

        /// <summary>
        /// The match of the player is over: both leave the list.
        /// </summary>
        public static async ETTask MSG_G2CS_ZONE_DICEMAP_FINISH_MATCH(this ZoneDiceMapMatchComponent self, DData args)
        {
            string guid = args.QueryString("guid");
            string target = self.Data?.Players.GetData(guid)?.QueryString("m");
            if (self.Data == null)
            {
                return;
            }
            self.Data.Players.Remove(guid);
            if (target != null)
            {
                self.Data.Players.Remove(target);
            }
            await self.Data.SaveAsync();
        }
    }
}
