/*
 * Moves the player to the next battle chapter once the current chapter is finished. Both the
 * chapter and the level come from the profile, not from the request. When the player advances, the
 * profile is set to level 1 of the next chapter and three unlock checks then run in turn.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_ENTER_CHAPTER : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return (ushort)OperatorCode.CMD_ENTER_CHAPTER;
        }

        public override async ETTask<DData> ProcessCommand(ETModel.Player player, ETModel.DData args)
        {
            int chapterId = player.Profile.BattleChapter;
            int levelId = player.Profile.BattleLevel;
            var config = ChapterConfigCategory.Instance.Get(chapterId);
            if (config == null)
            {
                return ResponseUtil.CommonError(ErrorResponseTip.Data_Error);
            }

            int numLevel = SingleComponent<LevelHelper>.Instance.GetLevelNum(chapterId);
            // The stored level must be past the chapter's last level, and this must not be the
            // final chapter. Example: chapter 3 has 10 levels and level 11 is stored, so the
            // player advances; a stored level of 10, or any level in the last chapter, gets the
            // data error.
            if (levelId > numLevel && chapterId < SingleComponent<LevelHelper>.Instance.MaxBattleChapter)
            {
                PlayerProfileSystem.SetBattleChapter(player.Profile, chapterId + 1, 1, true);

                // The unlocks are awaited one at a time after the profile update, so each check
                // runs against the new chapter.
                await SingleComponent<UnlockHelper>.Instance.DoUnlock(player, (int)UnlockType.UnlockDailyTask);
                await SingleComponent<UnlockHelper>.Instance.DoUnlock(player, (int)UnlockType.UnlockLevelUpTask);
                await SingleComponent<UnlockHelper>.Instance.DoUnlock(player, (int)UnlockType.UnlockArkLab);
            }
            else
            {
                return ResponseUtil.CommonError(ErrorResponseTip.Data_Error);
            }
            return ResponseUtil.Success;
        }
    }
}
