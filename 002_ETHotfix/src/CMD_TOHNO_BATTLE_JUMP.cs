/*
 * Skips a Tohno battle. It needs unlock 111, an existing level, and the seed issued by
 * CMD_TOHNO_BATTLE, then hands the work to BattleHelper.StartJumpBattle, which fills the response.
 */
using System;
using ETModel;

namespace ETHotfix
{
    public class CMD_TOHNO_BATTLE_JUMP : RoleCommand
    {
        public override ushort GetMsgID() => (ushort)MSGID.TOHNO_BATTLE_JUMP;
        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            if (!player.IsUnlock(111))
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            #region 验证等级
            int id = args.QueryInt("id");

            TohnoLevelConfig levelConfig = TohnoLevelConfigCategory.Instance.Get(id);
            if (levelConfig == null)
            {
                return ResponseUtil.CommonError("Battle_NotMatch");
            }
            #endregion

            //下发战斗随机种子
            long seed = args.QueryLong("seed");

            BattleType type = BattleType.Tohno;
            // A seed that differs from the stored one means this battle was not started through
            // CMD_TOHNO_BATTLE, so the request is refused.
            if (seed != player.GetBattleSeed(type))
            {
                return ResponseUtil.CommonError("Battle_NotMatch");
            }

            DData response = new DData();
            DData checkErr = await BattleHelper.StartJumpBattle(type, player, args, response);
            // A non-null result from StartJumpBattle is an error reply and is returned unchanged.
            if (checkErr != null) return checkErr;

            return response;
        }
    }
}
