/*
 * Starts a rift battle. It applies the same theme checks as settlement and rejects levels above
 * 700. A fresh id serves both as the battle id and the client's seed. The requested level is
 * stored in ProgValue2, which CMD_RIFT_BALANCE_GAME must match later.
 */
namespace ETHotfix
{
    using ETModel;

    /// <summary>
    /// 裂隙玩法开始
    /// </summary>
    public class CMD_RIFT_PLAY : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 8900;
        }


        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            Theme rift = player.Role.GetThemeByType(104);
            if (rift == null || !rift.IsOpening())
            {
                return ResponseUtil.CommonError("Activity_Over");
            }
            if (!rift.CheckGiftInBattleTime())
            {
                return ResponseUtil.CommonError("Activity_Over");
            }
            int level = args.QueryInt("riftlv");
            // Only an upper bound is checked here.
            if (level > 700)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            long battleId = IdGenerater.GenerateId();
            DData response = new DData("seed", battleId);

            player.AddBattle(BattleType.Rift, battleId, TeamType.Player, true);
            rift.ProgValue2 = level;

            // 服务器记录关卡
            args.SetInt("step", rift.Step);

            // A non-null result from StartJumpBattle is returned instead of the seed reply. By
            // then the battle is already registered and the level already stored.
            var result = await BattleHelper.StartJumpBattle(BattleType.Rift, player, args, response);
            if (result != null)
            {
                return result;
            }

            return response;
        }
    }
}
