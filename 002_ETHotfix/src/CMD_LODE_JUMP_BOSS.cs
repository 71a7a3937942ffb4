/*
 * Starts a skipped lode boss battle for message 6022. Unlock check 121 must pass, the config id
 * must exist, and the client's seed must equal the seed stored for BattleType.LodeBoss.
 * BattleHelper.StartJumpBattle then fills scriptJson, and any non-null value it returns is sent
 * back in place of scriptJson as the error response.
 */
using System;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 矿脉Boss跳过战斗
    /// </summary>
    public class CMD_LODE_JUMP_BOSS : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 6022;
        }
        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            if (!role.IsUnlock(121))
            {
                return ResponseUtil.CommonError(ErrType.Data_Error);
            }
            int level = args.QueryInt("id");
            LodeBossConfig config = LodeBossConfigCategory.Instance.Get(level);
            if (config == null)
            {
                return ResponseUtil.CommonError(ErrType.Battle_NotMatch);
            }
            long dseed = args.QueryLong("seed");
            BattleType battleType = BattleType.LodeBoss;
            if (dseed != role.Player.GetBattleSeed(battleType))
            {
                return ResponseUtil.CommonError(ErrType.Battle_NotMatch);
            }
            DData scriptJson = new DData();
            DData ss = await BattleHelper.StartJumpBattle(battleType, role.Player, args, scriptJson);
            if (ss != null) { return ss; }
            return scriptJson;
        }
    }

}
