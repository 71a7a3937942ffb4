/*
 * Starts a Kuroshio activity battle for the theme the client names. It refuses once the theme is
 * close to its end time. It picks the battle type from the theme config's ThemeId and registers
 * the battle under a fresh seed with the Defence team. It also logs the start and stores the boss
 * id from RefConfig in the profile and the response. When the client asks to skip, the battle is
 * replayed at once.
 */
using System;
using ETModel;

namespace ETHotfix
{
    public class CMD_KUROSHIO_START_BATTLE : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return (ushort)OperateCode.KuroshioStartBattle;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            int activityId = args.QueryInt(PlayerKey.Id);
            Theme theme = player.Role.GetTheme(activityId);
            int refId =theme.GetConfig().ThemeId;
            //战斗时远小于活动结束时间时，拒绝战斗并返回信息
            if (DateMgr.Game.Now >= theme.EndTime - 3 * 3600)
                return ResponseUtil.CommonError(CommonTipsDesc.Activity_Over);

            // The preceding cutoff is 3 * 3600 = 10800 units before EndTime: with EndTime 100000,
            // any Now of 89200 or later is refused.
            args.SetInt("Theme", theme.ID);
            long seed = IdGenerater.GenerateId();//战斗随机种子
            var response = new DData(PlayerKey.Seed, seed);
            BattleType battleType;
            // Only ThemeId 32 and 33 are accepted, each mapped to its own battle type. Any other
            // id is rejected before anything is logged or stored.
            switch (refId)
            {
                case 32:
                    battleType = BattleType.KuroshioJoy;
                    player.AddBattle(BattleType.KuroshioJoy, seed, TeamType.Defence);//记录下正在进行的battle
                    break;
                case 33:
                    battleType = BattleType.Kuroshio;
                    player.AddBattle(BattleType.Kuroshio, seed, TeamType.Defence);//记录下正在进行的battle
                    break;
                default:
                    return ResponseUtil.CommonError(CommonTipsDesc.Data_Error);
            }
            DA.LogKuroshio(player.Role, theme, refId, 400, theme.GetConfig().RefConfig);
            player.Role.SerProfile.KuroshioBossID = theme.GetConfig().RefConfig;
            response.SetInt("BossId", player.Role.SerProfile.KuroshioBossID);
            player.AddBattle(battleType, seed, TeamType.Defence);
            if (args.QueryBoolean(PlayerKey.IsJump))
            {
                // The skip path fills response with the replay result; without it the client gets
                // only the seed and boss id.
                DData error = await BattleHelper.StartJumpBattle(battleType, player, args, response);//开始战斗
                if (error != null)
                    return error;
            }
            return response;
        }
    }
}
