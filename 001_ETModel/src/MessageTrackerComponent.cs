using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// The tracked messages (TrackerMessage type, args) that could not be delivered, by the AppId
    /// they go to; resent on its Scanner and saved to a file over a restart.
    /// </summary>
    public class MessageTrackerComponent : SingleComponent<MessageTrackerComponent>
    {
        public readonly Dictionary<int, List<KeyValuePair<int, DData>>> Datas = new Dictionary<int, List<KeyValuePair<int, DData>>>();

        /// <summary>
        /// The number of messages in Datas.
        /// </summary>
        public int Count;

        public Scanner Scanner;

        protected override void OnDisposed()
        {
            this.Scanner?.Dispose();
            this.Scanner = null;
            base.OnDisposed();
        }
    }
}
