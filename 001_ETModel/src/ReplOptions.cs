/*
 * Holds the per-run settings for the REPL. These are a writer, an on/off switch, a validated work
 * mode, and numeric limits on input size, parse depth, collection access, timing, queue length and
 * output size. CloneForExecution gives each execution its own copy bound to a specific
 * cancellation token, so later edits to the original object's fields do not reach a copy already
 * made.
 */
using System.Threading;

namespace ETModel
{
    /// <summary>
    /// 一次 REPL 执行使用的生命周期、资源限制和输出选项。
    /// </summary>
    public class ReplOptions
    {
        /// <summary>禁用 REPL 命令执行。</summary>
        public bool Disable;

        private ReplWorkMode m_WorkMode = ReplWorkMode.Default;

        /// <summary>调试会话的工作模式。</summary>
        public ReplWorkMode WorkMode
        {
            get { return m_WorkMode; }
            set
            {
                // Rejects any value that is not a declared ReplWorkMode member, such as an integer
                // cast to the enum that lies outside it.
                if (!System.Enum.IsDefined(typeof(ReplWorkMode), value))
                {
                    throw new System.ArgumentOutOfRangeException(nameof(WorkMode), value, "未知的REPL工作模式。");
                }

                m_WorkMode = value;
            }
        }

        /// <summary>输入输出适配器。</summary>
        public IReplWriter Writer;

        /// <summary>输入表达式的最大 UTF-16 字符数。</summary>
        public int MaxExpressionLength = 32 * 1024;

        /// <summary>解析树允许的最大深度。</summary>
        public int MaxParseDepth = 128;

        /// <summary>集合元素访问的最大累计次数。</summary>
        public int MaxCollectionElements = 10_000;

        /// <summary>输出慢表达式警告的毫秒阈值。</summary>
        public int SlowExpressionMilliseconds = 3000;

        /// <summary>单个前台命令的总执行上限。</summary>
        public int MaxExecutionMilliseconds = 30_000;

        /// <summary>等待执行的完整命令数量上限；运行中的命令不计入等待队列。</summary>
        public int MaxPendingCommands = 32;

        /// <summary>写入适配器前单个展示值可产生的最大字符数。</summary>
        public int MaxOutputLength = 64 * 1024;

        /// <summary>展示摘要和诊断快照中的最大累计对象数。</summary>
        public int MaxOutputCollectionElements = 2000;

        /// <summary>展示摘要和诊断快照的最大遍历深度。</summary>
        public int MaxOutputDepth = 8;

        /// <summary>当前 REPL 会话的取消令牌。</summary>
        public CancellationToken CancellationToken;

        /// <summary>创建可独立提交命令的调试会话选项。</summary>
        public ReplOptions(IReplWriter writer, bool disable = false, ReplWorkMode workMode = ReplWorkMode.Default)
        {
            Writer = writer;
            Disable = disable;
            // Assigned through the property, so an invalid mode passed to the constructor throws
            // here too.
            WorkMode = workMode;
        }

        internal ReplOptions CloneForExecution(CancellationToken cancellationToken)
        {
            // Copies each setting field by field and swaps in the given token. A newly added field
            // must be listed here, or executions will get its default value. The Writer is the
            // same instance, not a copy.
            return new ReplOptions(Writer, Disable, WorkMode)
            {
                MaxExpressionLength = MaxExpressionLength,
                MaxParseDepth = MaxParseDepth,
                MaxCollectionElements = MaxCollectionElements,
                SlowExpressionMilliseconds = SlowExpressionMilliseconds,
                MaxExecutionMilliseconds = MaxExecutionMilliseconds,
                CancellationToken = cancellationToken,
                MaxPendingCommands = MaxPendingCommands,
                MaxOutputLength = MaxOutputLength,
                MaxOutputCollectionElements = MaxOutputCollectionElements,
                MaxOutputDepth = MaxOutputDepth,
            };
        }
    }
}
