/*
 * Runs a job trial battle in which the player's units of one job class get a boost against up to
 * two enemy waves taken from level tables. The job type comes from OnConfig arguments or is read
 * back, with chapter and level, by FillData or PreFillOtherData. Entering the battle logs those
 * values, sets a 180 battle time and applies HP, attack and defence bonuses to the player camp for
 * the job's unit types. GetTeamDb builds each enemy wave from a chapter chosen by job type and a
 * battle id for the trial level; GetFullTeamDb wraps that result under a "team" key.
 */
namespace ETHotfix
{
    using ETModel;
    using System.Collections.Generic;

    public class JobTrialBattleField : PlayerBattleField
    {
        public int m_JobType;
        public override BattleType BattleType => ETHotfix.BattleType.JobTrial;
        public override bool IsWaitJump => BeforeBattleResult;

        public override bool  CloseTacticsSet => true;

        public override bool AutoPlayerTeam => false;

        public override bool IsMoveEnter => true;

        public override bool IsIndependentContinue => true;

        public override bool OverIfAnyFail => true;

        public override bool BeforeBattleResult => true;

        protected override void OnEnterBattle()
        {
            FillLogDb.SetInt("cpt", BattleInfo.Chapter);
            FillLogDb.SetInt("lv", BattleInfo.Level);
            FillLogDb.SetInt("jobtype", m_JobType);
            base.OnEnterBattle();
            BattleTime = 180;

            var list = new List<string>();
            // Job type 4 boosts two unit types, while any value outside 1 to 4 boosts none.
            switch (m_JobType)
            {
                case 1:
                    list.Add("Mage");
                    break;
                case 2:
                    list.Add("Summoner");
                    break;
                case 3:
                    list.Add("Archer");
                    break;
                case 4:
                    list.Add("Guardian");
                    list.Add("Vanguard");
                    break;
            }

            foreach (var type in list)
            {
                // Each boosted type gets the same CommonConfig value for all three attributes,
                // under the JobTrial group.
                RefreshCampAttr(BattleCamp.Player, $"{type}HpPercentPlus", CommonConfig.JobTrialBattleAddtiton, AttrGroupType.JobTrial);
                RefreshCampAttr(BattleCamp.Player, $"{type}AtkPercentPlus", CommonConfig.JobTrialBattleAddtiton, AttrGroupType.JobTrial);
                RefreshCampAttr(BattleCamp.Player, $"{type}DefendPercentPlus", CommonConfig.JobTrialBattleAddtiton, AttrGroupType.JobTrial);
            }
        }

        protected override void OnConfig(object args)
        {
            // Null arguments keep the current m_JobType. Otherwise the first element of the int
            // array is used.
            if (args == null)
            {
                return;
            }
            var jobType = (int[])args;
            m_JobType = jobType[0];
        }

        public override void FillData(DData data)
        {
            base.FillData(data);

            BattleInfo.Chapter = data.QueryInt("cpt", 0);
            BattleInfo.Level = data.QueryInt("lv", 0);
            m_JobType = data.QueryInt("jobtype", 0);
        }

        /// <summary>
        /// Reads the same three keys as FillData.
        /// </summary>
        public override void PreFillOtherData(DData data)
        {
            base.PreFillOtherData(data);
            BattleInfo.Chapter = data.QueryInt("cpt", 0);
            BattleInfo.Level = data.QueryInt("lv", 0);
            m_JobType = data.QueryInt("jobtype", 0);
        }

        public override DData GetTeamDb(BattleCamp battleCamp, int wave = 1)
        {
            if (battleCamp == BattleCamp.Enemy)
            {
                // Only waves 1 and 2 exist for the enemy side; any later wave returns null.
                if (wave > FixHelper.IntTwo)
                {
                    return null;
                }
                var chapter = 0;
                switch (m_JobType)
                {
                    case 1:
                        chapter = 300000;
                        break;
                    case 2:
                        chapter = 320000;
                        break;
                    case 3:
                        chapter = 340000;
                        break;
                    case 4:
                        chapter = 360000;
                        break;
                }

                // The id array is indexed by wave - 1: wave 2 needs at least two ids, otherwise
                // null is returned. A job type outside 1 to 4 leaves chapter at 0 for the lookup.
                var battleIdArray = JobTrialInfoExtension.GetBattleId(m_JobType, BattleInfo.Level);
                if (battleIdArray.Length < wave)
                {
                    return null;
                }
                var levelConfig = SingleComponent<LevelHelper>.Instance.GetLevel(chapter, battleIdArray[wave - FixHelper.IntOne]);
                DData data = SingleComponent<LevelHelper>.Instance.GetLevelTeam(levelConfig);
                // The wave number is written into the team data when one is built.
                data?.SetInt("wave", wave);
                return data;
            }

            return base.GetTeamDb(battleCamp, wave);
        }

        public override DData GetFullTeamDb(BattleCamp battleCamp, int wave = 1)
        {
            if (battleCamp == BattleCamp.Enemy)
            {
                DData teamDb = GetTeamDb(battleCamp, wave);
                // A null result from GetTeamDb, such as for wave 3, is passed on as null instead
                // of being wrapped.
                if (teamDb == null)
                {
                    return null;
                }
                return new DData("team", teamDb);
            }
            return base.GetFullTeamDb(battleCamp, wave);
        }
    }
}
