using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public static class JobTrialInfoExtension
    {
        // The battles a day gives (a guess: no file shows the number).
        private const int DailyBattleCount = 5;

        /// <summary>
        /// The boxes taken in the trial of a job (1 to 4: Box1 to Box4); 0 for another job.
        /// </summary>
        public static int GetBoxLevel(this JobTrialInfo self, int job)
        {
            switch (job)
            {
                case 1: return self.Box1;
                case 2: return self.Box2;
                case 3: return self.Box3;
                case 4: return self.Box4;
                default: return 0;
            }
        }

        // A box each this many levels (as role_oper's jump_jobtrial counts the boxes of a level).
        private const int LevelsPerBox = 5;

        /// <summary>
        /// The job whose trial is open today (1 to 4: Mage, Summoner, Archer, Guardian and Vanguard, as
        /// JobTrialBattleField boosts them); a command for another answers JobTrial_BattleChange. The jobs
        /// take turns by the day of the week, Monday the first (guessed: JobTrialInfo keeps no open job).
        /// </summary>
        public static int GetBattleType(this JobTrialInfo self)
        {
            int day = (DateMgr.Game.GetDayOfWeek() + 6) % 7;
            return day % 4 + 1;
        }

        /// <summary>
        /// The levels cleared in the trial of a job (JobLevel1 to JobLevel4); 0 for another job.
        /// </summary>
        public static int GetBattleLevel(this JobTrialInfo self, int job)
        {
            switch (job)
            {
                case 1: return self.JobLevel1;
                case 2: return self.JobLevel2;
                case 3: return self.JobLevel3;
                case 4: return self.JobLevel4;
                default: return 0;
            }
        }

        public static void AddBattleLevel(this JobTrialInfo self, int job)
        {
            switch (job)
            {
                case 1: self.JobLevel1++; break;
                case 2: self.JobLevel2++; break;
                case 3: self.JobLevel3++; break;
                case 4: self.JobLevel4++; break;
            }
        }

        /// <summary>
        /// Whether the box at pos may be taken: boxes go in order, one each LevelsPerBox levels cleared, up to
        /// the last box row (JobTrialBox1ConfigCategory.MaxId). The error key, or null.
        /// </summary>
        public static string CheckBox(this JobTrialInfo self, int job, int pos)
        {
            if (job < 1 || job > 4 || pos != self.GetBoxLevel(job) + 1 || pos > JobTrialBox1ConfigCategory.Instance.MaxId)
            {
                return CommonTipsDesc.Data_Error;
            }
            if (self.GetBattleLevel(job) < pos * LevelsPerBox)
            {
                return CommonTipsDesc.Data_Error;
            }
            return null;
        }

        public static void AddBoxLevel(this JobTrialInfo self, int job)
        {
            switch (job)
            {
                case 1: self.Box1++; break;
                case 2: self.Box2++; break;
                case 3: self.Box3++; break;
                case 4: self.Box4++; break;
            }
        }

        /// <summary>
        /// The reward of the box at pos: its row's bonus in the box table the files name (JobTrialBox1Config),
        /// for every job (guessed: no other job's box table is named).
        /// </summary>
        public static List<BonusInfo> GetBoxReward(int job, int pos)
        {
            return JobTrialBox1ConfigCategory.Instance.Get(pos)?.GetBonusInfos() ?? new List<BonusInfo>();
        }

        /// <summary>
        /// The battles of a trial level: the level ids in the job's chapter (JobTrialBattleField reads them
        /// there, a second id for a second wave). One battle, the level itself (guessed: no file shows a level
        /// table with more).
        /// </summary>
        public static int[] GetBattleId(int job, int level)
        {
            return new[] { level };
        }

        /// <summary>
        /// The reward of a trial level won: the item bonus of the level's row in the job's chapter, as the
        /// race tower's rows give theirs (LevelHelper.GetLevelBouns; guessed: no file shows a trial reward table).
        /// </summary>
        public static List<BonusInfo> GetBattleReward(int job, int level)
        {
            return SingleComponent<LevelHelper>.Instance.GetLevel(GetChapter(job), level)?.GetBonusInfos() ?? new List<BonusInfo>();
        }

        /// <summary>
        /// The chapter of a job's trial levels (CMD_JOBTRIAL_START_BATTLE_AUTO and JobTrialBattleField number
        /// them so); 0 for another job.
        /// </summary>
        private static int GetChapter(int job)
        {
            switch (job)
            {
                case 1: return 300000;
                case 2: return 320000;
                case 3: return 340000;
                case 4: return 360000;
                default: return 0;
            }
        }

        /// <summary>
        /// The monthly card (feature card 7) gives one battle more each day (the number is guessed).
        /// </summary>
        public static void AddVipCardBattleCount(this JobTrialInfo self)
        {
            self.BattleCount += 1;
        }

        /// <summary>
        /// 次数: the day's battles, once a day (RefreshTime keeps when; the unlock clears it and the count
        /// first). What was left is kept (guessed from the unlock clearing the count before it).
        /// </summary>
        public static void UpdateDaily(this JobTrialInfo self)
        {
            if (self.RefreshTime >= DateMgr.Game.GetDayStartTime())
            {
                return;
            }
            self.RefreshTime = DateMgr.Game.Now;
            self.BattleCount += DailyBattleCount;
        }

        /// <summary>
        /// The trial's team (TeamType.JobTrial) takes the PvE team's units when it holds none (guessed: the
        /// plainest fill, as the teams of other plays start from the PvE team).
        /// </summary>
        public static void QuickTeam(this JobTrialInfo self)
        {
            self.Domain.Teams.CopyFromPve(TeamType.JobTrial);
        }
    }
}
