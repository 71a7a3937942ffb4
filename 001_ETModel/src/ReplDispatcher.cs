/*
 * Maps command-name prefixes to REPL commands and routes each input to the command whose
 * registered name is the longest prefix of it. The table is copy-on-write. Every mutation takes
 * the write lock, copies the current dictionary, edits the copy and publishes it with a volatile
 * write. Lookups read the published dictionary without locking, so they never see a half-built
 * table. A mutation that throws leaves the previous table in place. The static Default instance is
 * shared, so each new session builds its own dispatcher instead.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace ETModel
{
    /// <summary>
    /// REPL 提供者调度器。
    /// </summary>
    public class ReplDispatcher
    {
        /// <summary>兼容旧代码的提供者集合视图。</summary>
        public ICollection<string> Keys => new List<string>(GetSnapshot().Keys);

        /// <summary>兼容旧代码的命令集合视图。</summary>
        public ICollection<IReplCommand> Values => new List<IReplCommand>(GetSnapshot().Values);

        /// <summary>
        /// Replaced as a whole and never edited after it is published; it is read only through
        /// GetSnapshot, so readers always get a complete dictionary.
        /// </summary>
        Dictionary<string, IReplCommand> m_Commands = new Dictionary<string, IReplCommand>();

        /// <summary>
        /// Serialises writers so that two concurrent copy-and-publish steps cannot overwrite each
        /// other's edits; readers never take this lock.
        /// </summary>
        readonly object m_WriteLock = new object();

        /// <summary>获取指定名称的 REPL 命令。</summary>
        public IReplCommand GetCommand(string name)
        {
            // Looks up an exact name, unlike Run, which matches by prefix.
            return GetSnapshot().TryGetValue(name, out var command) ? command : null;
        }

        /// <summary>兼容旧的全局调度器；新会话必须创建独立调度器。</summary>
        public static readonly ReplDispatcher Default = new ReplDispatcher(
            new ReplBuiltinCommands(),
            new ReplExpressionProvider()
        );

        public ReplDispatcher()
        {
        }

        public ReplDispatcher(params IReplCommand[] providers)
        {
            AddCommands(providers);
        }

        /// <summary>
        /// 替换当前调度表。
        /// </summary>
        public void WithCommands(params IReplCommand[] commands)
        {
            // Built outside the lock; a duplicate Name makes Dictionary.Add throw before anything
            // is published, so the old table stays active.
            var snapshot = new Dictionary<string, IReplCommand>();
            foreach (var command in commands)
            {
                snapshot.Add(command.Name, command);
            }

            lock (m_WriteLock)
            {
                Volatile.Write(ref m_Commands, snapshot);
            }
        }

        /// <summary>
        /// 用新的映射替换当前命令表。
        /// </summary>
        public void WithCommands(IEnumerable<IReplCommand> commands)
        {
            // Works like the array overload: the whole table is replaced, and a duplicate name
            // throws and keeps the old table.
            var snapshot = new Dictionary<string, IReplCommand>();
            foreach (var command in commands)
            {
                snapshot.Add(command.Name, command);
            }

            lock (m_WriteLock)
            {
                Volatile.Write(ref m_Commands, snapshot);
            }
        }

        /// <summary>替换一个已注册的同名命令。</summary>
        public void ReplaceCommand(IReplCommand command)
        {
            if (command == null) throw new ArgumentNullException(nameof(command));
            lock (m_WriteLock)
            {
                // Indexer assignment adds the command when the name is new and overwrites it
                // otherwise, so unlike AddCommands this never throws on a duplicate.
                var snapshot = new Dictionary<string, IReplCommand>(GetSnapshot())
                {
                    [command.Name] = command
                };
                Volatile.Write(ref m_Commands, snapshot);
            }
        }

        /// <summary>
        /// 添加多个命令；命令名称必须唯一。
        /// </summary>
        public void AddCommands(params IReplCommand[] commands)
        {
            lock (m_WriteLock)
            {
                // Works on a copy of the current table, so if any name collides with an existing
                // or earlier one, Add throws, the copy is discarded and no command from the batch
                // is added.
                var snapshot = new Dictionary<string, IReplCommand>(GetSnapshot());
                foreach (var command in commands)
                {
                    snapshot.Add(command.Name, command);
                }

                Volatile.Write(ref m_Commands, snapshot);
            }
        }

        /// <summary>
        /// 添加集合命令；命令名称必须唯一。
        /// </summary>
        public void AddCommands(IEnumerable<IReplCommand> commands)
        {
            lock (m_WriteLock)
            {
                // All-or-nothing in the same way as the array overload.
                var snapshot = new Dictionary<string, IReplCommand>(GetSnapshot());
                foreach (var command in commands)
                {
                    snapshot.Add(command.Name, command);
                }

                Volatile.Write(ref m_Commands, snapshot);
            }
        }

        /// <summary>
        /// 删除指定名称命令；不存在时保留当前映射。
        /// </summary>
        public void Remove(string name)
        {
            lock (m_WriteLock)
            {
                var snapshot = new Dictionary<string, IReplCommand>(GetSnapshot());
                if (snapshot.Remove(name))
                {
                    Volatile.Write(ref m_Commands, snapshot);
                }
            }
        }

        /// <summary>清除全部命令。</summary>
        public void Clear()
        {
            lock (m_WriteLock)
            {
                Volatile.Write(ref m_Commands, new Dictionary<string, IReplCommand>());
            }
        }

        /// <summary>判断输入是否能被任一命令处理。</summary>
        public bool Match(string input)
        {
            // Null or empty input matches nothing, even when an empty key is registered.
            if (string.IsNullOrEmpty(input)) return false;

            foreach (var kvp in GetSnapshot())
            {
                // Any prefix match is enough here; FindCommand decides which command actually
                // wins.
                if (input.StartsWith(kvp.Key)) return true;
            }

            return false;
        }

        /// <summary>
        /// 判断输入是否命中会被直接执行的标记。
        /// </summary>
        public bool IsImmediate(string input)
        {
            // Only a command implementing IReplImmediateCommandMatcher can report immediate input;
            // any other command, or no match at all, gives false.
            return FindCommand(input) is IReplImmediateCommandMatcher matcher && matcher.IsImmediate(input);
        }

        /// <summary>
        /// 根据输入分发给对应的命令执行。
        /// 建议为键设置为命令名，否则可能不符合预期
        /// </summary>
        public ETTask Run(ReplContext context, ReplOptions options, string input)
        {
            // When no key prefixes the input, this throws NotSupportedException instead of
            // returning a task.
            return (FindCommand(input) ?? throw new NotSupportedException("未找到可处理输入“" + input + "”的REPL提供者。"))
                .Run(context, options, input);
        }

        IReplCommand FindCommand(string input)
        {
            // The longest registered key that prefixes the input wins. With keys "p" and "print",
            // input "print x" matches both, and "print" (length 5) beats "p" (length 1). Because
            // best starts at 0 and the comparison is strict, an empty key is never chosen.
            var best = 0;
            IReplCommand result = null;

            foreach (var kvp in GetSnapshot())
            {
                if (input.StartsWith(kvp.Key) && kvp.Key.Length > best)
                {
                    result = kvp.Value;
                    best = kvp.Key.Length;
                }
            }

            return result;
        }

        /// <summary>收集所有命令的帮助摘要；pattern 保持兼容签名，实际收集由各命令自行声明。</summary>
        public void Collect(StringBuilder builder, string pattern = "*")
        {
            // Every registered command appends its own summary to the same builder.
            foreach (var kvp in GetSnapshot())
            {
                kvp.Value.Collect(builder);
            }
        }

        /// <summary>
        /// The volatile read pairs with the writers' Volatile.Write, so a reader sees the fully
        /// built dictionary.
        /// </summary>
        Dictionary<string, IReplCommand> GetSnapshot() => Volatile.Read(ref m_Commands);
    }
}
