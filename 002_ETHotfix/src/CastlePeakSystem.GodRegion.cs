using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 跨服神域 on the game server: the role's god region commands go to the zone that serves the god
    /// region now (ZoneGodRegionComponentSystem), with the role's guid, name, power and dist; the
    /// battles are fought here. Only a role of the peak's top region may fight (CheckGodQualification).
    /// </summary>
    public static partial class CastlePeakSystem
    {
        private const string GodLogFrom = "跨服神域";

        private static ETTask<DData> SendGod(Role role, ushort msgId, DData args)
        {
            args.Set("guid", role.Guid);
            args.Set("name", role.Name);
            args.Set("power", role.MaxPower);
            args.Set("dist", App.DistId);
            return Api.Zone.SendZone(DateMgr.Game.Now, msgId, args);
        }

        public static ETTask<DData> CMD_GODREGION_GET_ALL(this CastlePeakComponent self, Role role, DData args)
        {
            return SendGod(role, IMSGID.CMD_G2CS_GODREGION_GET_ALL, args);
        }

        /// <summary>
        /// Takes a seat ("rank") to fight for on the zone, a free battle or one paid in diamonds, and
        /// loads its holder's team: a holder of this server fights with its own Pvp3 team; an empty
        /// (robot) seat with its robot's team, the same each time for that seat, as the destiny arena's
        /// robots (their guessed strength); a holder out of reach is guarded by the role's own team (guessed).
        /// </summary>
        public static async ETTask<DData> CMD_GODREGION_LOAD_ENEMY(this CastlePeakComponent self, Role role, DData args)
        {
            CastlePeakInfo info = role.CastlePeakInfo;
            if (!info.CheckGodQualification())
            {
                return ResponseUtil.CommonError("Unlock_Function");
            }
            if (!info.CheckFreeGodBattle() && !role.CheckDiamond(info.GetGodBattleDiamond()))
            {
                return ResponseUtil.CommonError("NotEnough_Diamond");
            }

            DData seat = await SendGod(role, IMSGID.CMD_G2CS_GODREGION_CHECK_BATTLE, new DData("rank", args.QueryInt("rank")));
            if (!seat.IsSuccess())
            {
                return seat;
            }
            string holder = seat.QueryString("guid");
            Player other = holder == null ? null : await SingleComponent<PlayerComponent>.Instance.GetOrLoad(holder.UID());
            DData team = seat.QueryBoolean("robot")
                    ? SingleComponent<SlotHelper>.Instance.BuildRobotTeam(seat.QueryInt("rank"), (int)TeamType.Pvp3, 80, 255, 5, null)
                    : (other?.Role ?? role).GetTeamDb(TeamType.Pvp3);
            long seed = RandomX.I.Next(1, int.MaxValue);
            role.Player.AddBattle(BattleType.GodRegion, seed, team);
            role.Player.AddBattleFills(BattleType.GodRegion, new DData("rank", seat.QueryInt("rank")));
            seat.Set("seed", seed);
            return seat;
        }

        /// <summary>
        /// Fights for the loaded seat; the zone gives the seat to the winner. A battle past the free
        /// ones costs its diamonds.
        /// </summary>
        public static async ETTask<DData> CMD_GODREGION_BATTLE_SETTLE(this CastlePeakComponent self, Role role, DData args)
        {
            BattleType battleType = BattleType.GodRegion;
            Player player = role.Player;
            DData fills = player.GetBattleFills(battleType);
            if (fills == null || player.GetBattleEnemy(battleType) == null)
            {
                return player.CommonError(battleType, "Battle_Data_Expired");
            }
            int rank = fills.QueryInt("rank");
            args.Set("team", role.GetTeamDb(TeamType.Pvp3));
            args.SetLong("seed", player.GetBattleSeed(battleType));
            DData battle = await BattleHelper.QueryBattle(battleType, player, args, BattleCheckKind.Battle);
            player.RemoveBattle(battleType);
            player.AddBattleFills(battleType, null);
            if (!ErrType.IsSuccess(battle))
            {
                Api.Zone.PostZone(DateMgr.Game.Now, IMSGID.MSG_G2CS_GODREGION_REMOVE_BATTLE, new DData("rank", rank));
                return battle;
            }

            CastlePeakInfo info = role.CastlePeakInfo;
            if (info.CheckFreeGodBattle())
            {
                info.GodBattleCount++;
            }
            else
            {
                role.UseDiamond(info.GetGodBattleDiamond(), GodLogFrom);
                info.GodBuyBattle++;
            }
            bool win = battle.QueryData("logDb")?.QueryBoolean("iswin") ?? false;
            DData result = await SendGod(role, IMSGID.CMD_G2CS_GODREGION_BATTLE_OVER, new DData("rank", rank, "win", win));
            if (result.IsSuccess())
            {
                self.NotifyGodRank(role, role.MaxPower, result.QueryInt("rank"));
                result.Set("resultDb", battle.QueryData("resultDb"));
            }
            return result;
        }

        public static ETTask<DData> CMD_GODREGION_HOST_DATA(this CastlePeakComponent self, Role role, DData args)
        {
            return SendGod(role, IMSGID.CMD_G2CS_GODREGION_HOST_DATA, args);
        }

        public static ETTask<DData> CMD_GODREGION_HOST_ALL_DATA(this CastlePeakComponent self, Role role, DData args)
        {
            return SendGod(role, IMSGID.CMD_G2CS_GODREGION_HOST_ALL_DATA, args);
        }

        public static ETTask<DData> CMD_GODREGION_TO_GUARD(this CastlePeakComponent self, Role role, DData args)
        {
            return SendGod(role, IMSGID.CMD_G2CS_GODREGION_TO_GUARD, args);
        }

        public static ETTask<DData> CMD_GODREGION_REQUEST_GRAYER(this CastlePeakComponent self, Role role, DData args)
        {
            args.Set("max", role.CastlePeakInfo.GetGodMaxRequest());
            return SendGod(role, IMSGID.CMD_G2CS_GODREGION_REQUEST_GRAYER, args);
        }

        public static ETTask<DData> CMD_GODREGION_HOST_REQUEST(this CastlePeakComponent self, Role role, DData args)
        {
            return SendGod(role, IMSGID.CMD_G2CS_GODREGION_HOST_REQUEST, args);
        }

        public static ETTask<DData> CMD_GODREGION_HOST_REQUEST_SETTING(this CastlePeakComponent self, Role role, DData args)
        {
            return SendGod(role, IMSGID.CMD_G2CS_GODREGION_HOST_REQUEST_SETING, args);
        }

        public static ETTask<DData> CMD_GODREGION_REQUEST_GRAYER_ARGEE(this CastlePeakComponent self, Role role, DData args)
        {
            return SendGod(role, IMSGID.CMD_G2CS_GODREGION_REQUEST_GRAYER_ARGEE, args);
        }

        public static ETTask<DData> CMD_GODREGION_REQUEST_GRAYER_REFUES(this CastlePeakComponent self, Role role, DData args)
        {
            return SendGod(role, IMSGID.CMD_G2CS_GODREGION_REQUEST_GRAYER_REFUES, args);
        }

        public static ETTask<DData> CMD_GODREGION_REQUEST_GRAYER_ARGEE_REFUES_ALL(this CastlePeakComponent self, Role role, DData args)
        {
            return SendGod(role, IMSGID.CMD_G2CS_GODREGION_REQUEST_GRAYER_ARGEE_REFUES_ALL, args);
        }

        public static ETTask<DData> GODREGION_OVER_BLESSING(this CastlePeakComponent self, Role role, DData args)
        {
            return SendGod(role, IMSGID.CMD_G2CS_GODREGION_OVER_BLESSING, args);
        }

        public static ETTask<DData> CMD_GODREGION_GET_SHOW_DATA(this CastlePeakComponent self, Role role, DData args)
        {
            return SendGod(role, IMSGID.CMD_G2CS_GODREGION_GET_SHOW_DATA, args);
        }

        public static ETTask<DData> CMD_GODREGION_REQUEST_GRAYER_CANCEL(this CastlePeakComponent self, Role role, DData args)
        {
            return SendGod(role, IMSGID.CMD_G2CS_GODREGION_REQUEST_GRAYER_CANCEL, args);
        }

        public static ETTask<DData> CMD_GODREGION_SHOW_HOST_REWARD(this CastlePeakComponent self, Role role, DData args)
        {
            return SendGod(role, IMSGID.CMD_G2CS_GODREGION_SHOW_HOST_REWARD, args);
        }

        /// <summary>
        /// The host's reward of the day, taken on the zone: its gold (item 1138) with the role's VIP addition.
        /// </summary>
        public static async ETTask<DData> CMD_GODREGION_GET_HOST_REWARD(this CastlePeakComponent self, Role role, DData args)
        {
            DData result = await SendGod(role, IMSGID.CMD_G2CS_GODREGION_GET_HOST_REWARD, args);
            if (!result.IsSuccess())
            {
                return result;
            }
            int gold = ZoneGodConfig.CalcHostProduct(result.QueryInt("gold"), role.CastlePeakInfo.GetVipAddition());
            role.GiveBonus(1138, gold, GodLogFrom);
            return new DData("bonus", role.ExportBonus());
        }

        /// <summary>
        /// The zone told the role its seat (PushZoneGodBattle): kept as the role's god rank.
        /// </summary>
        public static void NotifyGodRank(this CastlePeakComponent self, Role role, long battle, int rank)
        {
            role.CastlePeakInfo.GodRank = rank;
        }
    }
}
