/*
 * Starts a lode boss battle for message 6018 when the role's boss state allows it, registers a
 * fresh seed and attaches an optional weakening fill. LodeBossType is the gate: 0 and 3 are
 * refused, 2 needs LodeBossTime still ahead of the game clock, and 1 needs a game hour from 7 to
 * 23.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_LODE_BATTLE_BOSS : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 6018;
        }

        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            var id = args.QueryInt("id");
            var config = LodeBossConfigCategory.Instance.Get(id);
            if(config == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            if(role.Profile.LodeBossType == 0 || role.Profile.LodeBossType == 3)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            if(role.Profile.LodeBossType == 2 && role.Profile.LodeBossTime - DateMgr.Game.Now <= 0)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            if(role.Profile.LodeBossType == 1)
            {
                var currentTime = DateMgr.Game.GetHourOfDay();
                // Hour 24 is refused along with 0 to 6, the same night window CMD_LODE_BOSS_INIT
                // uses.
                if(currentTime == 24 || currentTime < 7)
                {
                    return ResponseUtil.CommonError("Data_Error");
                }
            }
            var battleType = BattleType.LodeBoss;
            var seed = IdGenerater.GenerateId();
            role.Player.AddBattle(battleType, seed);
            DData cacheInfo = null;
            // A positive weak index goes into the fill as "cacheDay", and zero or less attaches
            // null.
            var reviseLevel = (int)role.GetBattleLevelWeakIndex(battleType, role.Profile.LodeBossLevel);
            if(reviseLevel > 0)
            {
                cacheInfo = new DData("cacheDay", reviseLevel);
            }
            role.Player.AddBattleFills(battleType, cacheInfo);
            DA.LogMineBoss(role, 1, id, config.Level, false);
            return new DData("seed", seed);
        }
    }
}
