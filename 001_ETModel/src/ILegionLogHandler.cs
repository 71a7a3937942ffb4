using System;
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// A legion log of one type (news, aid, war...), kept in its redis mailbox under the legion's
    /// guid; LegionComponent holds one handler a type.
    /// </summary>
    public interface ILegionLogHandler : IDisposable
    {
        string Type { get; }

        RedisMailBox MB { get; }

        /// <summary>
        /// The stored entries back as data, by index.
        /// </summary>
        ETTask<DData> Restore(Dictionary<string, string> datas);
    }
}
