using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The role's side of its legion: joining and leaving, its cool-downs and its red packet tasks.
    /// </summary>
    public static partial class LegionInfoExtension
    {
        // Guessed: a day between leaving a legion and joining (or creating) one, five minutes between aid calls.
        private const int JoinCooling = 86400;
        private const int AidChatCooling = 300;

        public static void OnJoin(this LegionInfo self, string guid)
        {
            self.Guid = guid;
        }

        /// <summary>
        /// The role left the legion (result: what the legion gave back, its calls for help under
        /// "aid"); a role that left an active legion waits before joining another.
        /// </summary>
        public static void OnQuit(this LegionInfo self, string guid, long time, DData result, bool penalize)
        {
            if (self.Guid == guid) self.Guid = null;
            if (penalize) self.QuitTime = time;
            self.AidInfo = result?.QueryData("aid");
        }

        public static bool InJoinCooling(this LegionInfo self)
        {
            return self.QuitTime > 0 && DateMgr.Game.Now < self.QuitTime + JoinCooling;
        }

        public static bool IsAidChatCooling(this LegionInfo self)
        {
            return DateMgr.Game.Now < self.AidChatTime + AidChatCooling;
        }

        /// <summary>
        /// Sends the role its red packet tasks' times (by task id).
        /// </summary>
        public static ETTask SyncRedPacketData(this LegionInfo self)
        {
            DData times = new DData();
            foreach (int id in LegionRedPacketTaskConfigCategory.Instance.Keys)
            {
                times.Set(id.ToString(), self.GetRedPackTaskTimes(id));
            }
            Api.Player.Push(self.Domain.Guid, "PushLegionRedPacket", times);
            return ETTask.CompletedTask;
        }
    }
}
