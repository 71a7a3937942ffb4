using System.Collections.Generic;

namespace ETHotfix
{
    /// <summary>
    /// The config channels (渠道) the server reads tables for, by their rail (the suffix a
    /// channel's table names carry, see PartsConfig). The first is the default channel, whose
    /// tables have no suffix; with it alone no channel table is read. The tables that ship here
    /// have no channel of their own.
    /// </summary>
    public static class ConfigChannelType
    {
        public static readonly List<string> s_Rails = new List<string> { string.Empty };
    }
}
