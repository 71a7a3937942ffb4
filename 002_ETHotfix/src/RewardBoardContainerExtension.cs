using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public static class RewardBoardContainerExtension
    {
        public static void Awake(this RewardBoardContainer self)
        {
            // Nothing to set up: the entries are read from the container as they are (it keeps no index).
        }

        /// <summary>
        /// Every task of the board brought up to date (RewardBoardEnsExtension.UpdateTask).
        /// </summary>
        public static void UpdateAll(this RewardBoardContainer self)
        {
            foreach (DEntity entity in self.Values)
            {
                ((RewardBoardEns)entity).UpdateTask();
            }
        }

        /// <summary>
        /// 悬赏任务: the board's waiting tasks (not accepted) make way for new ones until it holds the
        /// player's task count (PlayerExtension.GetRewardBoardTaskCount); tasks accepted stay. Each new task
        /// is of a row drawn at random, all rows alike (guessed: no weight is read anywhere). What first
        /// (the unlock's call) and b (the refresh's "b") change no file shows: they are taken and not used.
        /// </summary>
        public static void GenerateTasks(this RewardBoardContainer self, bool first, bool b = false)
        {
            foreach (DEntity entity in new List<DEntity>(self.Values))
            {
                if (((RewardBoardEns)entity).State == (int)RewardBoardEnsState.Idle)
                {
                    self.Remove(entity.Index);
                }
            }

            RewardBoardConfig[] configs = RewardBoardConfigCategory.Instance?.GetValues();
            if (configs == null || configs.Length == 0)
            {
                return;
            }

            int count = self.Domain.Player.GetRewardBoardTaskCount();
            for (int held = new List<DEntity>(self.Values).Count; held < count; held++)
            {
                long iid = self.Domain.BuildIID();
                RewardBoardEns ens = (RewardBoardEns)self.New(RadixHelper.UID(iid), null);
                ens.ConfigID = configs[RandomX.I.Next(configs.Length)].Id;
            }
        }
    }
}
