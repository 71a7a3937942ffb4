using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 礼包码: the gift code channels by their Channel name, one of each IGiftCodeChannel class
    /// (GiftCodeComponentSystem.Load).
    /// </summary>
    public class GiftCodeComponent : SingleComponent<GiftCodeComponent>
    {
        /// <summary>
        /// A platform that exchanges its own gift codes.
        /// </summary>
        public interface IGiftCodeChannel
        {
            string Channel { get; }

            ETTask<DData> UseGiftCode(string serverId, string account, string code);
        }

        public readonly Dictionary<string, IGiftCodeChannel> Channels = new Dictionary<string, IGiftCodeChannel>();

        public IGiftCodeChannel Get(string channel)
        {
            return this.Channels.TryGetValue(channel, out IGiftCodeChannel value) ? value : null;
        }
    }
}
