/*
 * Starts a tower battle for the player's current floor. It registers a new seed, adds battle fills
 * that carry a "cacheDay" entry when one applies, clears the challenge hook battle, and returns
 * the seed.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_TOWER_START_BATTLE : RoleCommand
    {
        public override ushort GetMsgID() => (ushort)MSGID.TOWER_START_BATTLE;
        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            int level = args.QueryInt("level");//查看当前层数是否正确
            // The requested level must equal the stored TowerLevel, so only the current floor can
            // be started.
            if (player.Role.Profile.TowerLevel != level)
            {
                return ResponseUtil.CommonError("Battle_NotMatch");
            }

            #region -------------------巅峰能量兜底计算
            BattleType type = BattleType.Tower;
            long seed = IdGenerater.GenerateId();
            player.AddBattle(type, seed, TeamType.Main, true);

            DData cacheDay = null;
            int dayConfigId = player.Role.GetBattleLevelWeakIndex(type, player.Profile.TowerLevel);
            // A positive index from GetBattleLevelWeakIndex is passed along as "cacheDay".
            // Otherwise null is given to AddBattleFills.
            if (dayConfigId > 0)
            {
                cacheDay = new DData("cacheDay", dayConfigId);
            }
            player.AddBattleFills(type, cacheDay);
            #endregion
            //每次战斗开始清理掉伙伴
            player.HookBattles.Get((int)HookBattleType.Challenge)?.Clear();

            return new DData("seed", seed);
        }
    }
}
