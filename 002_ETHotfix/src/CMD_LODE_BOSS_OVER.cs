/*
 * Handles message 6017 by moving a type 2 lode boss whose LodeBossTime has passed to type 3; any
 * other state stays unchanged.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_LODE_BOSS_OVER : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 6017;
        }

        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            if(role.Profile.LodeBossType == 2 && role.Profile.LodeBossTime - DateMgr.Game.Now <= 0)
            {
                role.Profile.LodeBossType = 3;
            }
            return await ResponseUtil.SuccessTask();
        }
    }
}
