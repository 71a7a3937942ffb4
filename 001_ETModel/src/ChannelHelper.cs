using System;

namespace ETModel
{
    /// <summary>
    /// An account key is the channel's code, ':' and the account of that channel (the form is
    /// ours); the code is the channel's name in lower case.
    /// </summary>
    public static class ChannelHelper
    {
        private const char Separator = ':';

        public static string Foramt(GameChannel channel)
        {
            return channel.ToString().ToLowerInvariant();
        }

        public static string FormatAccount(string account, string channel)
        {
            return channel + Separator + account;
        }

        public static string FormatAccount(string account, GameChannel channel)
        {
            return FormatAccount(account, Foramt(channel));
        }

        /// <summary>
        /// The channel code of an account key; "" for a key without one.
        /// </summary>
        public static string GetChannel(string account)
        {
            int index = account.IndexOf(Separator);
            return index < 0 ? "" : account.Substring(0, index);
        }

        public static string GetAccount(string account)
        {
            return account.Substring(account.IndexOf(Separator) + 1);
        }

        /// <summary>
        /// None for a key without a known channel.
        /// </summary>
        public static GameChannel GetChannelType(string account)
        {
            return Enum.TryParse(GetChannel(account), true, out GameChannel channel) ? channel : GameChannel.None;
        }
    }
}
