/*
 * Advances the role's LodeBossType through its daily cycle for message 6016, based on the game
 * hour. From 7 to 23, once per day through Daily.RefreshLodeBoss, a missing boss (0) or an expired
 * type 3 becomes type 1 if LodeBossLevel has a config, else type 3. At hour 24 or before 7, types
 * 1 and 3 reset to 0, and type 2 resets only after its LodeBossTime has passed.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_LODE_BOSS_INIT : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 6016;
        }

        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            var currentTime = DateMgr.Game.GetHourOfDay();
            if(currentTime >= 7 && currentTime < 24 && !role.Daily.RefreshLodeBoss)
            {
                if(role.Profile.LodeBossType == 0 || (role.Profile.LodeBossType == 3 && role.Profile.LodeBossTime - DateMgr.Game.Now <= 0))
                {
                    var config = LodeBossConfigCategory.Instance.GetConfig(role.Profile.LodeBossLevel);
                    if(config != null)
                    {
                        role.Profile.LodeBossType = 1;
                        role.Daily.RefreshLodeBoss = true;
                        DA.LogMineBoss(role, 0, config.Id, config.Level, false);
                    }
                    else
                    {
                        // Type 3 is refused by CMD_LODE_BATTLE_BOSS.
                        role.Profile.LodeBossType = 3;
                    }
                }
            }
            else if(currentTime == 24 || currentTime < 7)
            {
                if(role.Profile.LodeBossType == 1 || role.Profile.LodeBossType == 3)
                {
                    role.Profile.LodeBossType = 0;
                }
                else if(role.Profile.LodeBossType == 2 && role.Profile.LodeBossTime - DateMgr.Game.Now <= 0)
                {
                    role.Profile.LodeBossType = 0;
                }
            }
            return await ResponseUtil.SuccessTask();
        }
    }
}
