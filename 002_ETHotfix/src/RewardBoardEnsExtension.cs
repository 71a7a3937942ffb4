using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 悬赏任务: one bounty task from its acceptance (its units sent, for its row's Time) to its reward. A task is
    /// complete once its finish time has come (free, FinishType 0) or it was sped up (paid, FinishType 1); its
    /// reward (the row's bonus) is taken once, and the task leaves the board.
    /// </summary>
    public static class RewardBoardEnsExtension
    {
        public static RewardBoardConfig GetConfig(this RewardBoardEns self)
        {
            return RewardBoardConfigCategory.Instance.Get(self.ConfigID);
        }

        /// <summary>
        /// Why the task can't be accepted with these units (a tip key), or null: a waiting task, at least one
        /// unit, each the role's and on no other running task.
        /// </summary>
        public static string CheckStart(this RewardBoardEns self, long[] ids)
        {
            if (self.State != (int)RewardBoardEnsState.Idle || self.GetConfig() == null)
                return "RewardBoard_Started";
            if (ids == null || ids.Length == 0)
                return "RewardBoard_NoUnit";
            foreach (long id in ids)
            {
                if (self.Domain.GetUnit(id) == null)
                    return "Unit_NoFound";
                foreach (DEntity entity in self.Container.Values)
                {
                    RewardBoardEns other = (RewardBoardEns)entity;
                    if (other.State == (int)RewardBoardEnsState.Progress && System.Array.IndexOf(other.Units ?? new long[0], id) >= 0)
                        return "RewardBoard_Unit_Busy";
                }
            }
            return null;
        }

        /// <summary>
        /// The units go on the task, which runs for its row's Time (seconds).
        /// </summary>
        public static void Accept(this RewardBoardEns self, long[] ids)
        {
            self.Units = ids;
            self.State = (int)RewardBoardEnsState.Progress;
            self.StartTime = DateMgr.Game.Now;
            self.FinishTime = self.StartTime + self.GetConfig().Time;
        }

        public static bool IsComplete(this RewardBoardEns self)
        {
            return self.State == (int)RewardBoardEnsState.Progress && DateMgr.Game.Now >= self.FinishTime;
        }

        /// <summary>
        /// The running task completes now, by its time (finishType 0) or sped up (1).
        /// </summary>
        public static void Complete(this RewardBoardEns self, int finishType)
        {
            self.FinishType = finishType;
            if (self.FinishTime > DateMgr.Game.Now)
            {
                self.FinishTime = DateMgr.Game.Now;
            }
        }

        /// <summary>
        /// A running task whose time has come completes (free).
        /// </summary>
        public static void UpdateTask(this RewardBoardEns self)
        {
            if (self.IsComplete())
            {
                self.Complete(0);
            }
        }

        /// <summary>
        /// The complete task pays its reward and leaves the board; nothing for a task not complete.
        /// </summary>
        public static void Finish(this RewardBoardEns self)
        {
            if (!self.IsComplete())
                return;
            RewardBoardConfig config = self.GetConfig();
            Player player = self.Domain.Player;
            if (config != null)
            {
                player.GiveBonus(config.GetBonusInfos(), "悬赏任务");
            }
            self.Container.Remove(self.Index);
        }
    }
}
