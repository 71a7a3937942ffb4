using System;
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// Keeps the records of one type in a mailbox per receiver (a role's guid, or "sysrole" for the
    /// server's own): each write raises the mailbox's version, and readers ask for what is newer than
    /// the version they have.
    /// </summary>
    public interface ILogRecordHandler : IDisposable
    {
        string Type { get; }

        ETTask<long> WriteAsync(string type, string mailbox, DData data);

        ETTask<RedisMailData> ReadRangeAsync(string type, string mailbox, long fromVer);

        void Clear(string type, string mailbox, bool keepVersion = false);

        ETTask ClearAsync(string type, string mailbox, bool keepVersion = false);

        ETTask<DData> Restore(Dictionary<string, string> datas);

        ETTask<bool> CleanupAsync(string type, string mailbox);
    }
}
