/*
 * Starts a Lode battle for message 6013: the client's level must equal the lode's current level
 * and CheckChallenge must pass, then a fresh seed is registered and returned for CMD_LODE_BALANCE
 * to match.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_LODE_CHALLENGE : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 6013;
        }

        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            var id = args.QueryInt("id");
            var level = args.QueryInt("level");
            var lode = role.Lodes.Get(id);
            if(lode == null)
            {
                return ResponseUtil.CommonError("Data_Error");       
            }
            if(lode.Level != level)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            // The reason from CheckChallenge is discarded, so every refusal returns Data_Error.
            if (!lode.CheckChallenge(out _))
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            var battleType = BattleType.Lode;
            var seed = IdGenerater.GenerateId();
            role.Player.AddBattle(battleType, seed);
            return new DData("seed", seed);
        }
    }
}
