using ETModel;

namespace ETHotfix
{
    public static class PlayerProfileExtension
    {
        // The attempts a race tower starts with (a guess: no file shows the number).
        private const int RaceBattleNum = 3;

        /// <summary>
        /// On its unlock each open race tower (CommonConfig.RaceTowerOpenRaces) gets its attempts, kept in
        /// the record RoleExtension.GetRaceTowerLeftTimes reads (guessed from that reader: nothing else sets it).
        /// </summary>
        public static void SetRaceBattleNum(this PlayerProfile self)
        {
            foreach (int race in CommonConfig.RaceTowerOpenRaces)
            {
                self.Domain.SetRecord(RecordKey.TypeJobTowerLeftChallengeCnt, race, RaceBattleNum);
            }
        }

        /// <summary>
        /// The day's reset of the profile: the online reward (在线奖励) counts the new day's time from
        /// now, and its rewards can be taken again. Before the online module opens the count has
        /// not started (its unlock starts it) and stays so.
        /// </summary>
        public static void UpdateDaily(this PlayerProfile self)
        {
            PlayerProfile.OnlineRewardFlags.Clear(self, OnlineRewardConfigCategory.Instance.MaxId);
            self.OnlineRewardTotalTime = 0;
            if (self.Domain.IsUnlock((int)UnlockID.Online))
            {
                self.OnlineRewardStartTime = DateMgr.Game.Now;
            }
        }
    }
}
