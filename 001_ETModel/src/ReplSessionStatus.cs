/*
 * Holds an immutable snapshot of a REPL session's state at one moment. It records the name,
 * whether a command is running, the queue length, the current input, elapsed time, the
 * cancellation generation, disposal and the work mode. The seven-argument constructor fills
 * WorkMode with ReplWorkMode.Default. ToString renders all fields on one line for console display.
 */
using System;

namespace ETModel
{
    /// <summary>
    /// REPL 会话状态快照。
    /// </summary>
    public sealed class ReplSessionStatus
    {
        /// <summary>会话名称。</summary>
        public string Name { get; }

        /// <summary>是否正在执行命令。</summary>
        public bool IsRunning { get; }

        /// <summary>等待执行的完整命令数量。</summary>
        public int PendingCommands { get; }

        /// <summary>当前正在执行的命令摘要。</summary>
        public string CurrentInput { get; }

        /// <summary>最近一个运行或最近完成命令的耗时。</summary>
        public TimeSpan Elapsed { get; }

        /// <summary>最近一次取消操作的代次。</summary>
        public long Generation { get; }

        /// <summary>会话是否已经释放。</summary>
        public bool IsDisposed { get; }

        /// <summary>当前会话的工作模式。</summary>
        public ReplWorkMode WorkMode { get; }

        /// <summary>创建 REPL 会话状态快照。</summary>
        public ReplSessionStatus(string name, bool isRunning, int pendingCommands, string currentInput, TimeSpan elapsed,
            long generation, bool isDisposed)
            : this(name, isRunning, pendingCommands, currentInput, elapsed, generation, isDisposed,
                ReplWorkMode.Default)
        {
        }

        /// <summary>创建 REPL 会话状态快照。</summary>
        public ReplSessionStatus(string name, bool isRunning, int pendingCommands, string currentInput, TimeSpan elapsed,
            long generation, bool isDisposed, ReplWorkMode workMode)
        {
            // No argument is validated; a null name or a negative count is stored as given.
            Name = name;
            IsRunning = isRunning;
            PendingCommands = pendingCommands;
            CurrentInput = currentInput;
            Elapsed = elapsed;
            Generation = generation;
            IsDisposed = isDisposed;
            WorkMode = workMode;
        }

        /// <summary>返回便于控制台观察的单行摘要。</summary>
        public override string ToString()
        {
            // Elapsed is printed in whole milliseconds, so with F0 rounding 1234.6 ms shows as
            // "1235ms". A null CurrentInput is shown as "<无>".
            return
                $"REPL[{Name}] 状态：运行={IsRunning}，等待={PendingCommands}，" +
                $"模式={WorkMode}，耗时={Elapsed.TotalMilliseconds:F0}ms，" +
                $"代次={Generation}，已释放={IsDisposed}，" +
                $"当前={CurrentInput ?? "<无>"}";
        }
    }
}
