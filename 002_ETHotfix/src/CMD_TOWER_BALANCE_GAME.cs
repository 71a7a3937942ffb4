using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 心灵回廊（爬塔）结算: the tower's battle (CMD_TOWER_START_BATTLE) settled, as CMD_BALANCE_GAME
    /// settles the main line's; its hook battle settles by BalanceBattle too.
    /// </summary>
    public class CMD_TOWER_BALANCE_GAME : RoleCommand
    {
        // The tower's levels are chapter 50000's (TowerBattleField plays that chapter).
        private const int TowerChapter = 50000;

        // The tower's rank (RankingTower), scored by the floors passed.
        private const int TowerRank = 8;

        public override ushort GetMsgID() => MSGID.TOWER_BALANCE_GAME;

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            bool isWin = args.QueryBoolean("isWin");
            int level = args.QueryInt("level");
            BattleType battleType = BattleType.Tower;
            if (level != player.Role.Profile.TowerLevel)
            {
                return ResponseUtil.CommonError("Battle_NotMatch");
            }

            DData result = await BattleHelper.QueryBattle(battleType, player, args);
            if (result != null && !ErrType.IsSuccess(result))
            {
                return player.CommonError(battleType, result);
            }

            player.RemoveBattle(battleType);
            // As the tower's start does, its battles clear the challenge's hook battle.
            player.HookBattles.Get((int)HookBattleType.Challenge)?.Clear();

            DData response = await BalanceBattle(player, isWin, level);
            response.Set("bonus", player.Role.ExportBonus());
            response.Set("isWin", isWin);
            return response;
        }

        /// <summary>
        /// A win pays the floor's row (gold, diamonds, unit experience, its items), ranks the floors
        /// passed and opens the next floor; a loss changes nothing (as BalanceRaceTower pays a win).
        /// </summary>
        public static async ETTask<DData> BalanceBattle(Player player, bool isWin, int level)
        {
            DData response = new DData();
            if (!isWin)
            {
                return response;
            }

            Role role = player.Role;
            LevelConfig bonus = SingleComponent<LevelHelper>.Instance.GetLevel(TowerChapter, level);
            if (bonus != null)
            {
                player.AddGold(bonus.Gold, "心灵回廊");
                player.AddDiamond(bonus.Diamond, "心灵回廊");
                player.AddUnitExp(bonus.UnitExp, "心灵回廊");
                player.GiveBonus(bonus.GetBonusInfos(), "心灵回廊");
            }

            role.Profile.TowerLevel = level + 1;
            await Api.Rank.TryInsertAsync(role, TowerRank, (long)level);
            return response;
        }
    }
}
