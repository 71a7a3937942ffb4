/*
 * Provides an abstract mailbox stored in Redis. Subclasses implement the string-indexed write,
 * read, contains, delete and update operations, while this class adds overloads that convert int,
 * long and list arguments to strings or arrays and forward them to those operations. Version
 * numbers are kept in a separate hash, with one field per type, and GetVersionAsync reads them
 * over the connection chosen by DBType. RedisMailData pairs a version with a map of entries, which
 * is the shape range reads return.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 数据信箱。
    /// </summary>
    public abstract class RedisMailBox : Component
    {
        /// <summary>
        /// The Redis property uses this value to pick the connection through Redis.GetConnection.
        /// </summary>
        protected string DBType;
        /// <summary>
        /// GetVersionAsync uses this as the hash field when its type argument is null.
        /// </summary>
        public string Type;

        // 写入邮件。
        public abstract ETTask<long> WriteAsync(string mailbox, string content, string type = null);
        // 写入多封邮件。
        public abstract ETTask<long> WriteMultiAsync(string mailbox, string[] contents, string type = null);

        // 检查邮箱中是否包含某序列的邮件。
        public abstract ETTask<bool> ContainsAsync(string mailbox, string index, string type = null);
        // 读取邮件。
        public abstract ETTask<string> ReadAsync(string mailbox, string index, string type = null);
        // 读取多封邮件。
        public abstract ETTask<List<string>> ReadMultiAsync(string mailbox, string[] list, string type = null);
        // 读邮箱范围。
        public abstract ETTask<RedisMailData> ReadRangeAsync(string mailbox, long fromVer, string type = null);

        // 删除邮件。
        public abstract ETTask DeleteAsync(string mailbox, string index, string type = null);
        // 删除多封邮件。
        public abstract ETTask DeleteMultiAsync(string mailbox, string[] list, string type = null);

        // 更新单个邮件。
        public abstract ETTask UpdateAsync(string mailbox, string index, string content, string type = null);
        // 更新邮件。
        public abstract ETTask UpdateMultiAsync(string mailbox, Dictionary<string, string> pairs, string type = null);
        
        /// <summary>
        /// The connection is looked up again on every access rather than stored.
        /// </summary>
        public RedisProxyComponent Redis => ETModel.Redis.GetConnection(this.DBType);

        // 获取当前版本号Hash表名。
        public static string GetVersionHash(string mailbox) => mailbox + ":m:ver";

        // 获取数据Hash
        public static string GetHashId(string mailbox, string type) => mailbox + ":m:" + type;

        // 获取当前的版本号。
        public async ETTask<long> GetVersionAsync(string mailbox, string type = null)
        {
            // Reads hash mailbox + ":m:ver" at field type, or at field Type when type is null. For
            // example, mailbox "u:1" reads "u:1:m:ver". An empty-string type is used as given, and
            // a data type of "ver" would make GetHashId return this same hash name.
            var ver = await Redis.GetHashAsync(
                RedisMailBox.GetVersionHash(mailbox),
                type ?? Type);

            // A missing field or empty value counts as version 0.
            if (string.IsNullOrEmpty(ver))
                return 0;

            // Text that is not a number makes long.Parse throw FormatException, and a number
            // outside the long range throws OverflowException.
            return long.Parse(ver);
        }

        // 写入多封邮件。
        public ETTask<long> WriteMultiAsync(string mailbox, List<string> contents, string type = null) =>
            WriteMultiAsync(mailbox, contents.ToArray(), type);

        // 检查邮箱中是否包含某序列的邮件。
        public ETTask<bool> ContainsAsync(string mailbox, long index, string type = null) =>
            ContainsAsync(mailbox, index.ToString(), type);

        // 读取邮件。
        public ETTask<string> ReadAsync(string mailbox, long index, string type = null) =>
            ReadAsync(mailbox, index.ToString(), type);

        // 读取多封邮件。
        public ETTask<List<string>> ReadMultiAsync(string mailbox, List<string> list, string type = null) =>
            ReadMultiAsync(mailbox, list.ToArray(), type);
        // 读取多封邮件。
        public ETTask<List<string>> ReadMultiAsync(string mailbox, IList<int> list)
        {
            // Each index is turned into text with ToString, and the string-array overload is
            // called without a type, so type stays null. The list must not be null.
            var strs = new string[list.Count];
            for (var i = 0; i < strs.Length; ++i)
                strs[i] = list[i].ToString();
            return ReadMultiAsync(mailbox, strs);
        }
        // 读取多封邮件。
        public ETTask<List<string>> ReadMultiAsync(string mailbox, IList<long> list)
        {
            var strs = new string[list.Count];
            for (var i = 0; i < strs.Length; ++i)
                strs[i] = list[i].ToString();
            return ReadMultiAsync(mailbox, strs);
        }

        // 读取邮箱中所有邮件。
        public ETTask<RedisMailData> ReadAllAsync(string mailbox, string type = null) =>
            ReadRangeAsync(mailbox, 0, type);

        // 删除邮件。
        public ETTask DeleteAsync(string mailbox, long index, string type = null) =>
            DeleteAsync(mailbox, index.ToString(), type);

        // 删除多封邮件。
        public async ETTask DeleteMultiAsync(string mailbox, List<string> list, string type = null)
        {
            // A null or empty list skips the call entirely. The ReadMultiAsync list overloads do
            // not do this and read Count or ToArray directly.
            if (list != null && list.Count > 0)
                await DeleteMultiAsync(mailbox, list.ToArray(), type);
        }

        // 删除多封邮件。
        public async ETTask DeleteMultiAsync(string mailbox, IList<int> list)
        {
            if (list != null && list.Count > 0)
            {
                // Like the long overload below, this passes no type, so the abstract delete
                // receives null.
                var strs = new string[list.Count];
                for (var i = 0; i < strs.Length; ++i)
                    strs[i] = list[i].ToString();
                await DeleteMultiAsync(mailbox, strs);
            }
        }
        // 删除多封邮件。
        public async ETTask DeleteMultiAsync(string mailbox, IList<long> list)
        {
            if (list != null && list.Count > 0)
            {
                var strs = new string[list.Count];
                for (var i = 0; i < strs.Length; ++i)
                    strs[i] = list[i].ToString();
                await DeleteMultiAsync(mailbox, strs);
            }
        }

        // 保存单个邮件。
        public ETTask UpdateAsync(string mailbox, long index, string content, string type = null) =>
            UpdateAsync(mailbox, index.ToString(), content, type);
    }

    /// <summary>
    /// 数据信件。
    /// </summary>
    public class RedisMailData
    {
        /// <summary>
        /// The version that comes back together with Datas from ReadRangeAsync and ReadAllAsync.
        /// </summary>
        public long Version;
        public Dictionary<string, string> Datas;
    }
}
