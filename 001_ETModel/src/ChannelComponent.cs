using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// The login channels a server has, by channel code (ChannelHelper.Foramt of the GameChannel);
    /// a code without a channel is not enabled.
    /// </summary>
    public class ChannelComponent : SingleComponent<ChannelComponent>
    {
        public readonly Dictionary<string, ILoginChannel> Channels = new Dictionary<string, ILoginChannel>();

        public bool IsEnable(string code)
        {
            return code != null && this.Channels.ContainsKey(code);
        }

        public ILoginChannel Get(string code)
        {
            if (code == null)
            {
                return null;
            }
            this.Channels.TryGetValue(code, out ILoginChannel channel);
            return channel;
        }

        /// <summary>
        /// By the channel id of an account (User.Channel, a GameChannel).
        /// </summary>
        public ILoginChannel Get(int? channelId)
        {
            return channelId == null ? null : this.Get(ChannelHelper.Foramt((GameChannel)channelId.Value));
        }
    }
}
