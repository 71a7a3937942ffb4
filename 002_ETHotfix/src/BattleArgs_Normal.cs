/*
 * In main-line battles, early chapters skip checking entirely and later chapters are checked only
 * on certain wins. FillData records the profile's chapter and level, and the time limit is 180
 * seconds.
 */
using ETModel;

namespace ETHotfix
{
    public class BattleArgs_Normal : BaseBattleArgs
    {
        protected override bool PreCheck()
        {
            var bp = player.Role.Profile;
            // A chapter of 2 or below makes PreCheck true, which returns None even when
            // Define.CheckBattle is set.
            if (bp.BattleChapter <= 2)
                return true;
            return false;
        }

        protected override BattleCheckKind GetCheckKind()
        {
            var isWin = args.QueryBoolean("isWin");
            if (!isWin) return BattleCheckKind.None;
            var bp = player.Role.Profile;
            var bl = bp.BattleLevel;
            // Wins at level 5, 10, 15 and so on are checked directly; level 0 and all other levels
            // are not.
            if (bl == 0 || bl % 5 != 0) return BattleCheckKind.None;
            return BattleCheckKind.Direct;
        }
        protected override int GetMaxTime() => 180;

        protected override DData FillData(DData battleDb)
        {
            DData data = new DData();
            data.SetInt("cpt", player.Profile.BattleChapter);
            data.SetInt("lv", player.Profile.BattleLevel);
            return data;
        }
    }
}
