/*
 * Rally-match player battle identified by round and number, stored in Chapter and Level. On entry
 * it may weaken the enemy camp using the chapter's attribute and the player's Weaken count, then
 * logs round, number, rank and weaken, which FillData reads back after the base fill.
 */
using System;

namespace ETHotfix
{
    public class RallyMatchBattleField : PlayerBattleField
    {

        public Fix64 UnitWeakPercent = Fix64.zero;
        public int Rank;
        public int Weaken;
        public int Theme;

        public override BattleType BattleType => BattleType.RallyMatch;

        public override ETModel.TeamType TeamType => ETModel.TeamType.Cloud;

        public override bool CloseTacticsSet => true;

        public override bool ExitJump => true;

        public override bool BeforeBattleResult => true;

        public override bool PreJumpBeforeFight {
            get {
                var chapter = RallyMatchChapterConfigCategory.Instance.GetConfig(BattleInfo.Level, BattleInfo.Chapter) as RallyMatchChapterConfig;
                // Jumps ahead only when the chapter config exists and has no stars.
                return chapter != null && chapter.Star == 0;
            }
        }

        /// <summary>
        /// Follows BeforeBattleResult, which is always true here.
        /// </summary>
        public override bool IsWaitJump => BeforeBattleResult;

        public override bool CantExit => true;

        public override bool IsRealPvp => true;

        protected override void OnAwake()
        {
            base.OnAwake();
        }

        protected override void OnEnterBattle()
        {
            base.OnEnterBattle();
            BattleTime = 180;
            var chapter = RallyMatchChapterConfigCategory.Instance.GetConfig(BattleInfo.Level, BattleInfo.Chapter) as RallyMatchChapterConfig;
            if (chapter.Star > 0)
            {
                // Each Weaken point lowers the value by 4, with a floor of 1: attribute 30 and
                // Weaken 5 give 10, Weaken 8 gives 1.
                var weaken = Math.Max(1, chapter.Attr.int_value - Weaken * 4);
                RefreshCampBasePlus(BattleCamp.Enemy, weaken, (long)EffectType.TeamPVPQuadrantCorrect);
                // The enemy team's percent is the same value over 100, so 10 becomes 0.1.
                EnemyTeam.UnitWeakPercent = weaken / 100f;
            }

            FillLogDb.SetInt("round", BattleInfo.Chapter);
            FillLogDb.SetInt("no", BattleInfo.Level);
            FillLogDb.SetInt("rank", Rank);
            FillLogDb.SetInt("weaken", Weaken);
        }

        public override void FillData(ETModel.DData data)
        {
            base.FillData(data);
            BattleInfo.Chapter = data.QueryInt("round", 0);
            BattleInfo.Level = data.QueryInt("no", 0);
            Rank = data.QueryInt("rank", 0);
            Weaken = data.QueryInt("weaken", 0);
        }
    }
}
