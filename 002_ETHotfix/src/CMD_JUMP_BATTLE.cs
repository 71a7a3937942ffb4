/*
 * Starts a skip ("jump") run of the current normal-mode stage. Each gate answers an error before
 * any state changes: the JumpBattle unlock, a level match with the profile, chapter above 2, not a
 * boss level on its first attempt, and a seed equal to the one stored by the start-battle command.
 * BattleHelper.StartJumpBattle then writes into the response. A non-null return from it is treated
 * as an error and sent back instead.
 */
using System;
using ETModel;

namespace ETHotfix
{
    public class CMD_JUMP_BATTLE : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 5002;
        }
        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            if (!role.IsUnlock((int)UnlockID.JumpBattle))
            {
                return ResponseUtil.CommonError(ErrType.Data_Error);
            }
            int level = args.QueryInt("level");
            if (level != role.Profile.BattleLevel)
            {
                return ResponseUtil.CommonError(ErrType.Battle_NotMatch);
            }
            // Chapters 1 and 2 can never be jumped. A boss level can be jumped only after its
            // first normal battle.
            if (role.Profile.BattleChapter <= 2 ||
                (SingleComponent<LevelHelper>.Instance.IsBossLv(role.Profile.BattleChapter, role.Profile.BattleLevel)
                && role.GetIsFirstBattle(BattleType.Normal)))
            {
                return ResponseUtil.CommonError(ErrType.Data_Error);
            }
            long seed = args.QueryLong("seed");
            BattleType battleType = BattleType.Normal;
            if (seed != role.Player.GetBattleSeed(battleType))
            {
                return ResponseUtil.CommonError(ErrType.Battle_NotMatch);
            }
            DData response = new DData();
            var ret = await BattleHelper.StartJumpBattle(battleType, role.Player, args, response);
            if (ret != null)
            {
                return ret;
            }
            return response;
        }
    }
}
