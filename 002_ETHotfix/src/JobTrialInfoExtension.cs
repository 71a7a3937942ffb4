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
