using ETModel;

namespace ETHotfix
{
    public static class PlayerProfileExtension
    {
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
