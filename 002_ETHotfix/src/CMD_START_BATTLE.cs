/*
 * Opens a normal-mode battle at the player's current chapter and level. The chapter config must
 * exist and the level must lie within the chapter. The main team must exist and the castle must
 * meet the level's limit. A new seed is stored with the battle and returned. The jump command
 * checks against this seed, and the settle command later removes the battle.
 */
using ETModel;
using MongoDB.Bson;

namespace ETHotfix
{
    public class CMD_START_BATTLE : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 5001;
        }
        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            int chapter = player.Profile.BattleChapter;
            int level = player.Profile.BattleLevel;
            var chapterCfg = ChapterConfigCategory.Instance.Get(chapter);
            if (chapterCfg == null)
            {
                return ResponseUtil.CommonError(ErrType.Data_Error);
            }

            int levelNum = SingleComponent<LevelHelper>.Instance.GetLevelNum(chapter);
            // A level past the chapter's last reports ChapterPass while later chapters exist, and
            // MaxLevel once the last chapter is reached.
            if (level > levelNum)
            {
                if (chapter < SingleComponent<LevelHelper>.Instance.MaxBattleChapter)
                {
                    return ResponseUtil.CommonError(ErrType.Battle_ChapterPass);
                }
                return ResponseUtil.CommonError(ErrType.Battle_MaxLevel);
            }

            TeamEns team = player.Role.GetTeam(TeamType.Main);
            if (team == null)
            {
                return ResponseUtil.CommonError(ErrType.Data_Error);
            }

            int limitLevel = SingleComponent<LevelHelper>.Instance.GetLimitLevel(player.Role.Profile.BattleChapter, player.Role.Profile.BattleLevel);
            if (limitLevel > player.Castle.Level)
            {
                return ResponseUtil.CommonError(ErrType.Castle_LevelLimit, limitLevel.ToString());
            }

            BattleType battleType = BattleType.Normal;
            long seed = IdGenerater.GenerateId();
            player.AddBattle(battleType, seed, TeamType.Main, true);

            DData cacheDb = null;
            // A weak index above zero is passed to AddBattleFills as a cacheDay entry. Otherwise
            // null is passed.
            int weakIndex = player.Role.GetBattleLevelWeakIndex(battleType, player.TotalPassLevel);
            if (weakIndex > 0)
            {
                cacheDb = new DData("cacheDay", weakIndex);
            }

            player.AddBattleFills(battleType, cacheDb);
            // Main-team hook battles are cleared on start, just as they are when a battle is
            // settled.
            player.HookBattles.Get((int)TeamType.Main)?.Clear();

            var response = new DData("seed", seed);
            return response;
        }
    }
}
