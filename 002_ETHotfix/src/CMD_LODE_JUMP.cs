/*
 * Handles message 6021 by starting a jump for a Lode battle that CMD_LODE_CHALLENGE registered.
 * The Lode unlock, the lode's current level and the battle seed must all match.
 * BattleHelper.StartJumpBattle fills the response, and any non-null value it returns is passed
 * back as the error.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_LODE_JUMP : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 6021;
        }

        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            if(!role.IsUnlock((int)UnlockID.Lode))
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            var id = args.QueryInt("id");
            var lode = role.Lodes.Get(id);
            if(lode == null)
            {
                return ResponseUtil.CommonError("Battle_NotMatch");
            }
            var level = args.QueryInt("level");
            if(lode.Level != level)
            {
                return ResponseUtil.CommonError("Battle_NotMatch");
            }
            var seed = args.QueryLong("seed");
            var battleType = BattleType.Lode;
            // Unlike CMD_LODE_BALANCE, seed 0 is not refused by itself here; it fails only when
            // the registered seed differs.
            if(seed != role.Player.GetBattleSeed(battleType))
            {
                return ResponseUtil.CommonError("Battle_NotMatch");
            }
            var response = new DData();
            var error = await BattleHelper.StartJumpBattle(battleType, role.Player, args, response);
            if(error != null)
            {
                 return error;
            }
            return response;           
        }
    }
}
