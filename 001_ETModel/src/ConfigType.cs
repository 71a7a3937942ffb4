using System;

namespace ETModel
{
    /// <summary>
    /// Names for a table's ConfigAttribute mask, which the tables carry and the loader doesn't
    /// read: it loads every table marked [Config].
    /// </summary>
    [Flags]
    public enum ConfigType
    {
        Client = 1 << 22,
        CS = 1 << 23,
        Cluster = 1 << 24,
        Config = 1 << 25,
        GameData = 1 << 26,
        High = 1 << 27,
        Attr = 1 << 28,
        ScriptGeneral = 1 << 30,
        Category = 1 << 31,
        ALL = -1,
    }
}
