/*
 * A single-team challenge battle fought over up to three enemy waves. FillData stores chapter and
 * level in BattleInfo and keeps day and bless in this class. OnEnterBattle logs them, runs the
 * base setup, applies the erosion and bless multipliers and sets a 180-second limit. GetTeamDb
 * builds the enemy team for each wave from level config, and GetFullTeamDb wraps that team.
 */
using ETModel;

namespace ETHotfix
{
    public class ChallengeSingleBattleField : PlayerBattleField
    {
        public int  Day;
        public Fix64 Bless;
        
        public override BattleType  BattleType    => BattleType.ChallengeSingle;
        /// <summary>
        /// Waits for the jump exactly when the result is decided before the fight, which is always
        /// true here.
        /// </summary>
        public override bool        IsWaitJump    => BeforeBattleResult;
        public override bool        CloseTacticsSet => true;
        public override bool        AutoPlayerTeam  => false;
        public override bool        IsMoveEnter     => true;
        public override bool        IsIndependentContinue => true;
        public override bool        OverIfAnyFail   => true;
        public override bool        BeforeBattleResult    => true;
        public override void FillData(DData data)
        {
            base.FillData(data);
            BattleInfo.Chapter  = data.QueryInt("cpt", 0);
            BattleInfo.Level    = data.QueryInt("lv",0);
            Day                 = data.QueryInt("day",0);
            Bless  = data.QueryFix64("bless");
        }

        protected override void OnEnterBattle()
        {
            FillLogDb.SetInt("cpt", BattleInfo.Chapter);
            FillLogDb.SetInt("lv", BattleInfo.Level);
            FillLogDb.SetInt("day", Day);
            FillLogDb.SetFix64("bless",Bless);
            
            base.OnEnterBattle();

            RefreshAttrs();

            BattleTime = 180;
        }

        public override DData GetTeamDb(BattleCamp battleCamp, int wave = 1)
        {
            if (battleCamp == BattleCamp.Enemy)
            {
                // Only waves 1 to 3 exist; later waves return null.
                if (wave > 3)
                    return null;
                int bigLevelId  = 76000;
                // The level index combines chapter, level and wave, so each wave reads its own
                // level entry.
                int totalLevel  = ChallengeDungeonInfoExtension.GetTotalSingleLevel(BattleInfo.Chapter, BattleInfo.Level, wave);
                var levelConfig = LevelHelper.Instance.GetLevel(bigLevelId, totalLevel);
                var data        = LevelHelper.Instance.GetLevelTeam(levelConfig);

                // Tags the team with its wave number; skipped when no team was found.
                data?.SetInt("wave", wave);
                return data;
            }

            return base.GetTeamDb(battleCamp, wave);
        }

        public override DData GetFullTeamDb(BattleCamp battleCamp, int wave = 1)
        {
            if (battleCamp == BattleCamp.Enemy)
            {
                DData data = GetTeamDb(battleCamp, wave);
                if (data == null)
                    return null;

                // Wraps the wave team under a "team" key. Null passes through when the wave does
                // not exist.
                return new DData("team", (object) data);
            }

            return base.GetFullTeamDb(battleCamp, wave);
        }
        
        private void RefreshAttrs()
        {
            if (Day > 0)
            {
                ChallengeDungeonDebuffConfig debuffConfig =
                    ChallengeDungeonDebuffConfigCategory.Instance.Get(Day);
                Fix64 erosion = Fix64.zero;
                if (debuffConfig != null)
                {
                    // Same erosion lookup as the multi-team challenge, keyed by chapter * 10 +
                    // level; for example, chapter 3 and level 2 give 32.
                    erosion = BattleHelper.GetErosionValue(BattleInfo.Chapter * 10 + BattleInfo.Level, debuffConfig.Values);
                }

                if (erosion > Fix64.zero)
                {
                    RefreshCampBasePlus(BattleCamp.Enemy, Fix64.hundred + erosion,
                        (long) MyPropCoefficient.Last);
                }
            }

            if (Bless > Fix64.zero)
            {
                // A bless of zero or below applies nothing.
                RefreshCampBasePlus(BattleCamp.Player, Fix64.hundred + Bless, (long) MyPropCoefficient.Last);
            }
        }
    }
}
