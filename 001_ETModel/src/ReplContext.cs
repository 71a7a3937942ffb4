/*
 * Runs a named REPL session that accepts user input and executes it one command at a time. Every
 * command in the session shares the same variables, imported namespaces, static types, type
 * aliases, global object and script runtime. Execute trims the input and either runs it at once,
 * when the dispatcher marks it immediate, or wraps it in a Worker and queues it. ProcessWorkers
 * drains the queue, sends each input to a dispatcher command, the script runtime or the reflection
 * expression provider, and completes the Worker's task with a status. A reset bumps a generation
 * counter, drops queued workers, and clears shared state only once no command is running. The
 * m_Workers queue also serves as the lock for the worker, cancellation, generation and reset
 * fields.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;

namespace ETModel
{
    public class ReplContext
    {
        /// <summary>
        /// Namespaces that every context starts with. RemoveImportedNamespace refuses to remove
        /// them, and every reset restores exactly this list.
        /// </summary>
        private static readonly string[] s_DefaultImportedNamespaces = new string[]
        {
            "System",
            "System.Collections.Generic",
            "System.Linq",
            "ETModel",
            "ETHotfix",
        };

        /// <summary>
        /// REPL 脚本的共享入口
        /// </summary>
        public static readonly ReplContext Shared = new ReplContext("Shared");

        /// <summary>
        /// 按类型匹配
        /// </summary>
        private enum MatchType
        {
            /// <summary>
            /// Used when the pattern is empty or "*", so every member name passes.
            /// </summary>
            All,
            /// <summary>
            /// 匹配头部
            /// </summary>
            Head,
            /// <summary>
            /// 匹配中部
            /// </summary>
            Middle,
            /// <summary>
            /// 匹配结尾
            /// </summary>
            Tail
        }

        /// <summary>
        /// Explicit comes from Reset, HotReload from Unload and Dispose from Dispose. Only Dispose
        /// marks the context as disposed, and only HotReload leaves the running command's
        /// cancellation untouched.
        /// </summary>
        private enum ResetMode
        {
            Explicit,
            HotReload,
            Dispose,
        }

        /// <summary>
        /// One queued command. Its Task is completed either by ProcessWorkers after the command
        /// runs or by RequestReset when the command is dropped before it starts.
        /// </summary>
        private class Worker
        {
            public ETTask<ReplExecutionResult> Task;
            public string Input;
            public ReplOptions Options;
            public bool ScriptOnly;
            /// <summary>
            /// Copy of m_Generation taken at enqueue time. After the command runs, a mismatch with
            /// the current value shows that a reset happened while it was waiting or running.
            /// </summary>
            public long Generation;
            /// <summary>
            /// -1 means the result is not preserved. A hot-reload reset sets this to the generation
            /// it just created, so a successful result is kept as long as no further reset follows.
            /// </summary>
            public long PreserveCompletionGeneration = -1;
        }

        // The runtime factory is published atomically so immediate commands can observe
        // startup/hot-reload configuration without waiting for the REPL queue coordinator.
        private static IReplScriptRuntimeFactory s_ScriptRuntimeFactory;

        internal static IReplScriptRuntimeFactory ScriptRuntimeFactory
        {
            get { return Volatile.Read(ref s_ScriptRuntimeFactory); }
        }

        /// <summary>
        /// Pending commands in FIFO order. The same object is the lock for all worker,
        /// cancellation, generation, reset and disposal state.
        /// </summary>
        private readonly Queue<Worker> m_Workers = new(4);
        private readonly Dictionary<string, object> m_Variables = new();
        /// <summary>
        /// Declared type per variable name, kept apart from the value so a null or subtype value
        /// still reports the type it was stored as.
        /// </summary>
        private readonly Dictionary<string, Type> m_VariableDeclaredTypes = new();
        /// <summary>
        /// Tuple element names per variable name. An entry exists only when a non-empty map was
        /// supplied.
        /// </summary>
        private readonly Dictionary<string, IReadOnlyDictionary<string, int>> m_VariableTupleNames = new();
        private readonly List<string> m_ImportedNamespaces = new(s_DefaultImportedNamespaces);
        /// <summary>
        /// Immutable snapshot that is replaced as a whole whenever the namespace list changes.
        /// Readers holding an old set never see it mutate. The list above is updated next to it.
        /// </summary>
        private IReadOnlySet<string> m_ImportedNamespaceSet = new HashSet<string>(
            s_DefaultImportedNamespaces,
            StringComparer.Ordinal);
        private readonly List<Type> m_ImportedStaticTypes = new();
        private readonly Dictionary<string, Type> m_TypeAliases = new();

        public readonly string Name;
        private IReplScriptRuntime m_ScriptRuntime;
        private object m_Global;
        private ReplDispatcher m_Dispatcher;
        /// <summary>
        /// Writer of the queued command that is running now, used by the writer-less Print
        /// overloads. It is null whenever no queued command is running.
        /// </summary>
        private IReplWriter m_ActiveWriter;
        /// <summary>
        /// True while a ProcessWorkers loop owns the queue. It is the token that keeps two loops
        /// from running at once.
        /// </summary>
        private bool m_WorkerRunning;
        private Worker m_CurrentWorker;
        private Stopwatch m_CurrentStopwatch;
        private CancellationTokenSource m_CurrentCancellation;
        /// <summary>
        /// Incremented by every reset. Workers stamped with an older value are treated as belonging
        /// to the state before the reset.
        /// </summary>
        private long m_Generation;
        /// <summary>
        /// Set by RequestReset when the clearing has to wait for a running command. ApplyResetState
        /// clears it.
        /// </summary>
        private bool m_ResetPending;
        private bool m_Disposed;

        public static ReplContext[] All
        {
            // Returns a copy taken under the registry lock. Shared is built by the constructor
            // rather than Create, so it is not in this registry.
            get { lock (s_AllContexts) { return s_AllContexts.Values.ToArray(); } }
        }

        public object Global
        {
            get { return GetOrCreateGlobal(); }
        }

        internal Type GlobalType
        {
            get
            {
                // Prefers the type of the global that was actually created. Before that it falls
                // back to the factory's declared type, and it is null when neither exists.
                return m_Global?.GetType() ?? ScriptRuntimeFactory?.GlobalType;
            }
        }

        public ReplDispatcher Dispatcher
        {
            // Lazily takes ReplDispatcher.Default. Because a reset sets the field to null, the
            // next access after a reset reads Default again.
            get { return m_Dispatcher ?? (m_Dispatcher = ReplDispatcher.Default); }
        }

        public IReadOnlyDictionary<string, object> Variables
        {
            get { return m_Variables; }
        }

        /// <summary>
        /// 当前REPL环境中已导入的命名空间。
        /// </summary>
        public IReadOnlyList<string> ImportedNamespaces
        {
            get { return m_ImportedNamespaces; }
        }

        /// <summary>
        /// 返回当前导入命名空间集合的稳定快照。新导入创建新集合，反射热路径可安全读取。
        /// </summary>
        internal IReadOnlySet<string> ImportedNamespaceSet
        {
            get { return Volatile.Read(ref m_ImportedNamespaceSet); }
        }

        /// <summary>
        /// 当前REPL环境中已导入的静态类型。
        /// </summary>
        public IReadOnlyList<Type> ImportedStaticTypes
        {
            get { return m_ImportedStaticTypes; }
        }

        /// <summary>
        /// 当前REPL环境中定义的类型别名。
        /// </summary>
        public IReadOnlyDictionary<string, Type> TypeAliases
        {
            get { return m_TypeAliases; }
        }

        /// <summary>
        /// 反射表达式的成员绑定缓存，随上下文重置而清空。
        /// </summary>
        internal object ExpressionBindingCache { get; set; }

        private ReplContext(string name)
        {
            this.Name = name;
        }

        private static readonly Dictionary<string, ReplContext> s_AllContexts = new();

        /// <summary>
        /// Returns the registered context when the name already exists, so repeated calls with one
        /// name share one session. The registry compares names case-sensitively.
        /// </summary>
        public static ReplContext Create(string name)
        {
            lock (s_AllContexts)
            {
                if (!s_AllContexts.TryGetValue(name, out var context))
                {
                    context = new ReplContext(name);
                    s_AllContexts.Add(name, context);
                }
                return context;
            }
        }

        public static bool TryGet(string name, out ReplContext context)
        {
            // Shared is matched ignoring case, for example "shared" or "SHARED". Every other name
            // is looked up in the registry with exact case.
            if (string.Equals(name, Shared.Name, StringComparison.OrdinalIgnoreCase))
            {
                context = Shared;
                return true;
            }

            lock (s_AllContexts)
            {
                return s_AllContexts.TryGetValue(name, out context);
            }
        }

        /// <summary>
        /// Roslyn脚本Runtime由Hotfix在替换Core程序集前后配置。factory为null会禁用脚本REPL。
        /// </summary>
        public static void ConfigureScriptRuntime(IReplScriptRuntimeFactory factory)
        {
            // A runtime or global already built by an earlier factory stays cached in each context
            // until that context is reset.
            Volatile.Write(ref s_ScriptRuntimeFactory, factory);
        }

        /// <summary>
        /// Hotfix应在AppDomain替换前调用此方法。它执行on-main-thread reset请求；
        /// 当前指令已经开始执行时必须等待它自然返回，不能在此处强行Abort。
        /// </summary>
        public static void Unload()
        {
            // Collectible caches are cleared first, then Shared and every registered context
            // receive a hot-reload reset. The reset leaves any running command to finish on its
            // own.
            ReplExpressionProvider.ResetCollectibleCaches();
            Shared.RequestReset(ResetMode.HotReload);
            // Shared is not in All, which is why it gets its own reset call above.
            foreach (var context in All)
            {
                context.RequestReset(ResetMode.HotReload);
            }
        }

        public void Dispose()
        {
            // The shared context cannot be disposed, and this call returns without doing anything.
            if (this == Shared)
            {
                return;
            }
            // After this call m_Disposed is true, so Enqueue rejects new commands and
            // GetOrCreateGlobal throws ObjectDisposedException.
            RequestReset(ResetMode.Dispose);

            lock (s_AllContexts)
            {
                s_AllContexts.Remove(Name);
            }
        }

        /// <summary>
        /// 显式重置REPL上下文。未执行指令被取消，已经开始的指令自然返回后会由worker清理。
        /// </summary>
        public void Reset()
        {
            RequestReset(ResetMode.Explicit);
        }

        /// <summary>
        /// Under the lock, this bumps the generation, marks a reset pending and empties the queue.
        /// It then applies the reset at once if idle, or leaves it to the worker loop. Cancelling
        /// and completing dropped tasks happen after the lock is released, so task continuations
        /// never run while the lock is held.
        /// </summary>
        private void RequestReset(ResetMode mode)
        {
            var dropped = new List<Worker>();
            CancellationTokenSource current;

            lock (m_Workers)
            {
                // Once disposed, any further reset, including a second Dispose, does nothing.
                if (m_Disposed)
                {
                    return;
                }

                m_Disposed = mode == ResetMode.Dispose;
                m_Generation++;
                m_ResetPending = true;

                // Waiting commands are taken out here but completed only after the lock is
                // released, each with a Canceled result.
                while (m_Workers.Count > 0)
                {
                    dropped.Add(m_Workers.Dequeue());
                }

                // On hot reload the running command keeps its token and its result may be kept,
                // because the reset must not block waiting for it.
                if (mode == ResetMode.HotReload && m_CurrentWorker != null)
                {
                    // 热更新已经完整进入AppDomain.Unload之前；这里不取消当前非强制指令，
                    // 也不能在main-thread重置中等待它，避免指令闭包队列阻塞unload。
                    m_CurrentWorker.PreserveCompletionGeneration = m_Generation;
                    current = null;
                }
                else
                {
                    // Explicit and Dispose resets cancel the running command. This is null when
                    // nothing is running.
                    current = m_CurrentCancellation;
                }

                // With no command running, state is cleared now. Otherwise the worker loop's
                // finally block clears it after the command returns, so running code never loses
                // its variables or runtime mid-execution.
                if (m_CurrentWorker == null)
                {
                    ApplyResetState();
                }
            }

            // The source may already have been disposed by a worker that just finished; TryCancel
            // ignores that case.
            TryCancel(current);
            foreach (var worker in dropped)
            {
                worker.Task.SetResult(ReplExecutionResult.Canceled("REPL上下文已重置，待执行指令已取消。"));
            }
        }

        /// <summary>
        /// Must be called under the m_Workers lock with no current worker. The runtime is disposed
        /// before the global it was built on. Errors from either are logged and swallowed so the
        /// pending flag is still cleared. m_Disposed is left as it is.
        /// </summary>
        private void ApplyResetState()
        {
            m_Dispatcher = null;
            m_Variables.Clear();
            m_VariableDeclaredTypes.Clear();
            m_VariableTupleNames.Clear();
            ResetImportedNamespaces();
            m_ImportedStaticTypes.Clear();
            m_TypeAliases.Clear();
            ExpressionBindingCache = null;

            try
            {
                m_ScriptRuntime?.Dispose();
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
            m_ScriptRuntime = null;

            try
            {
                (m_Global as IDisposable)?.Dispose();
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
            m_Global = null;
            m_ResetPending = false;
        }

        /// <summary>
        /// 导入命名空间到当前REPL环境。
        /// </summary>
        /// <param name="namespaceName">命名空间名称</param>
        /// <returns>是否成功导入（如果命名空间已存在则返回 false）</returns>
        public bool ImportNamespace(string namespaceName)
        {
            // Copy-on-write: an ordinal set containing the new name replaces the snapshot. Returns
            // false for a name already imported, including any default.
            var snapshot = ImportedNamespaceSet;
            if (snapshot.Contains(namespaceName))
            {
                return false;
            }

            var updated = new HashSet<string>(snapshot, StringComparer.Ordinal) { namespaceName };
            Volatile.Write(ref m_ImportedNamespaceSet, updated);
            m_ImportedNamespaces.Add(namespaceName);
            return true;
        }

        public bool RemoveImportedNamespace(string namespaceName)
        {
            // Default namespaces cannot be removed and return false, as do names that were never
            // imported.
            if (IsDefaultImportedNamespace(namespaceName))
            {
                return false;
            }
            var snapshot = ImportedNamespaceSet;
            if (!snapshot.Contains(namespaceName))
            {
                return false;
            }
            var updated = new HashSet<string>(snapshot, StringComparer.Ordinal);
            updated.Remove(namespaceName);
            Volatile.Write(ref m_ImportedNamespaceSet, updated);
            m_ImportedNamespaces.Remove(namespaceName);
            return true;
        }

        public static bool IsDefaultImportedNamespace(string namespaceName)
        {
            // Exact, case-sensitive match against the default list, so "system" is not treated as
            // a default.
            return Array.IndexOf(s_DefaultImportedNamespaces, namespaceName) >= 0;
        }

        /// <summary>
        /// Rebuilds the list from the defaults and publishes a fresh set, dropping every user
        /// import.
        /// </summary>
        private void ResetImportedNamespaces()
        {
            m_ImportedNamespaces.Clear();
            m_ImportedNamespaces.AddRange(s_DefaultImportedNamespaces);
            Volatile.Write(
                ref m_ImportedNamespaceSet,
                new HashSet<string>(s_DefaultImportedNamespaces, StringComparer.Ordinal));
        }

        public bool TryGetVariable(string name, out object value)
        {
            return m_Variables.TryGetValue(name, out value);
        }

        /// <summary>
        /// When no declared type was recorded, the value's runtime type is used instead. A null
        /// value stored without a declared type therefore yields a null type.
        /// </summary>
        public bool TryGetVariable(string name, out object value, out Type declaredType)
        {
            if (!m_Variables.TryGetValue(name, out value))
            {
                declaredType = null;
                return false;
            }

            if (!m_VariableDeclaredTypes.TryGetValue(name, out declaredType))
            {
                declaredType = value?.GetType();
            }
            return true;
        }

        /// <summary>
        /// Returns false when the same Type is already imported. Duplicates are found with a linear
        /// scan of the list.
        /// </summary>
        public bool ImportStaticType(Type type)
        {
            if (m_ImportedStaticTypes.Contains(type))
            {
                return false;
            }
            m_ImportedStaticTypes.Add(type);
            return true;
        }

        public void SetTypeAlias(string alias, Type type)
        {
            // Overwrites any existing alias with the same name.
            m_TypeAliases[alias] = type;
        }

        public bool TryGetTypeAlias(string alias, out Type type)
        {
            return m_TypeAliases.TryGetValue(alias, out type);
        }

        public bool TryGetVariable(string name, out object value, out Type declaredType, out IReadOnlyDictionary<string, int> tupleNames)
        {
            var result = TryGetVariable(name, out value, out declaredType);
            // tupleNames is null when the variable is missing or was stored without tuple names.
            tupleNames = result && m_VariableTupleNames.TryGetValue(name, out var names) ? names : null;
            return result;
        }

        public object GetVariable(string name)
        {
            return m_Variables.TryGetValue(name, out var value) ? value : null;
        }

        /// <summary>
        /// The declared type is the given one or, failing that, the value's runtime type.
        /// SetVariable("x", 5) records Int32. A later SetVariable("x", null) removes that record.
        /// An empty tuple-name map counts as none, so stale names never outlive a reassignment.
        /// </summary>
        public void SetVariable(string name, object value, Type declaredType = null, IReadOnlyDictionary<string, int> tupleNames = null)
        {
            m_Variables[name] = value;
            if (declaredType != null || value != null)
            {
                m_VariableDeclaredTypes[name] = declaredType ?? value.GetType();
            }
            else
            {
                m_VariableDeclaredTypes.Remove(name);
            }
            if (tupleNames != null && tupleNames.Count > 0)
            {
                m_VariableTupleNames[name] = tupleNames;
            }
            else
            {
                m_VariableTupleNames.Remove(name);
            }
        }

        /// <summary>
        /// Removes the value together with its declared type and tuple names, so a later variable
        /// with the same name starts clean.
        /// </summary>
        public void DelVariable(string name)
        {
            m_Variables.Remove(name);
            m_VariableDeclaredTypes.Remove(name);
            m_VariableTupleNames.Remove(name);
        }

        /// <summary>
        /// Clears only variables. Namespaces, static types, aliases, the global and the runtime are
        /// kept.
        /// </summary>
        public void ClearVariable()
        {
            m_Variables.Clear();
            m_VariableDeclaredTypes.Clear();
            m_VariableTupleNames.Clear();
        }

        /// <summary>
        /// 兼容旧调用。新的调用方应使用<see cref="Execute"/>获得明确执行状态。
        /// </summary>
        public ETTask Run(ReplOptions options, string input)
        {
            // Forwards to Execute but hands back the plain ETTask, so the caller cannot read the
            // result status.
            return Execute(options, input);
        }

        /// <summary>
        /// 按共享队列语义调度一条用户输入。
        /// 排队的指令会共享ReplContext中的变量、Global与ScriptState。
        /// </summary>
        public ETTask<ReplExecutionResult> Execute(ReplOptions options, string input)
        {
            // Blank input completes with Success without touching the queue. Other input is
            // trimmed. Immediate commands run right away, even while a queued command is running;
            // everything else waits its turn in the queue.
            if (options == null)
            {
                throw new ArgumentNullException(nameof(options));
            }

            if (string.IsNullOrWhiteSpace(input))
            {
                return CreateCompletedTask(ReplExecutionResult.Success());
            }

            var trimmed = input.Trim();
            if (Dispatcher.IsImmediate(trimmed))
            {
                return RunImmediate(options, trimmed);
            }

            return Enqueue(options, trimmed, false);
        }

        private async ETTask<ReplExecutionResult> RunImmediate(ReplOptions options, string input)
        {
            // Uses the caller's options directly, not a cloned execution copy, and does not set
            // m_ActiveWriter. Each failure is printed to the caller's writer and turned into a
            // status rather than rethrown.
            var startedAt = Stopwatch.GetTimestamp();
            try
            {
                await Dispatcher.Run(this, options, input);
                return ReplExecutionResult.Success(GetElapsedTime(startedAt));
            }
            catch (TimeoutException e)
            {
                SafePrint(options.Writer, e);
                return ReplExecutionResult.TimedOut(e, GetElapsedTime(startedAt));
            }
            catch (OperationCanceledException e)
            {
                SafePrint(options.Writer, e);
                return ReplExecutionResult.Canceled(e.Message, GetElapsedTime(startedAt), e);
            }
            catch (Exception e)
            {
                SafePrint(options.Writer, e);
                return ReplExecutionResult.Failed(e, GetElapsedTime(startedAt));
            }
        }

        private static TimeSpan GetElapsedTime(long startTimestamp)
        {
            // Converts the tick difference into seconds using Stopwatch.Frequency. For example,
            // 5,000,000 ticks at 10,000,000 per second gives 0.5 seconds.
            return TimeSpan.FromSeconds(
                (double)(Stopwatch.GetTimestamp() - startTimestamp) / Stopwatch.Frequency);
        }

        /// <summary>
        /// 直接执行Roslyn脚本，绕过命令派发器。公开兼容入口维持fire-and-forget语义。
        /// </summary>
        public ETTask RunScript(ReplOptions options, string script)
        {
            // Marks the input as script-only, so the dispatcher is skipped. RunScriptCore still
            // enforces the Default work mode and the Disable flag.
            if (options == null)
            {
                throw new ArgumentNullException(nameof(options));
            }
            if (string.IsNullOrWhiteSpace(script))
            {
                return CreateCompletedTask(ReplExecutionResult.Success());
            }
            return Enqueue(options, script, scriptOnly: true);
        }

        private static ETTask<ReplExecutionResult> CreateCompletedTask(ReplExecutionResult result)
        {
            // Builds an already-completed task so the early returns share the same awaitable type
            // as queued commands.
            var task = ETTask.Create<ReplExecutionResult>();
            task.SetResult(result);
            return task;
        }

        /// <summary>
        /// Checks disposal and the queue limit, stamps the current generation and queues the
        /// worker, all under the lock. The call that finds the loop idle claims the running flag
        /// and starts the single processing loop.
        /// </summary>
        private ETTask<ReplExecutionResult> Enqueue(ReplOptions options, string input, bool scriptOnly)
        {
            var worker = new Worker
            {
                Input = input,
                Options = options,
                ScriptOnly = scriptOnly,
                Task = ETTask.Create<ReplExecutionResult>(),
            };
            bool startWorker = false;
            ReplExecutionResult rejection = null;

            lock (m_Workers)
            {
                if (m_Disposed)
                {
                    rejection = ReplExecutionResult.Rejected("REPL上下文已经释放。");
                }
                else if (options.MaxPendingCommands > 0 && m_Workers.Count >= options.MaxPendingCommands)
                {
                    rejection = ReplExecutionResult.Rejected(
                        $"REPL待执行队列已达到限制 {options.MaxPendingCommands}。");
                }
                else
                {
                    worker.Generation = m_Generation;
                    m_Workers.Enqueue(worker);
                    // Only the enqueue that finds no loop running starts one. Later enqueues are
                    // picked up by the existing loop.
                    if (!m_WorkerRunning)
                    {
                        m_WorkerRunning = true;
                        startWorker = true;
                    }
                }
            }
            // A rejected command is printed to the caller's writer, and its task completes before
            // the method returns.
            if (rejection != null)
            {
                SafePrint(options.Writer, rejection.Message);
                worker.Task.SetResult(rejection);
                return worker.Task;
            }
            if (startWorker)
            {
                // 后台唯一线程会处理后续所有指令，调用路径不会被长时脚本占用。
                ProcessWorkers().Coroutine();
            }
            return worker.Task;
        }

        /// <summary>
        /// Single consumer of the queue. Under the lock, each pass applies any deferred reset,
        /// dequeues one worker and publishes it as current with a stopwatch and a cancellation
        /// source. It runs the input outside the lock, then returns under the lock to settle the
        /// result and clear the current state. Only after that does it complete the worker's task.
        /// </summary>
        private async ETVoid ProcessWorkers()
        {
            bool restartAfterIdle = false;
            try
            {
                while (true)
                {
                    Worker worker;
                    lock (m_Workers)
                    {
                        // A reset requested while the previous command ran, or while the loop was
                        // idle, is applied here before the next command starts.
                        if (m_ResetPending && m_CurrentWorker == null)
                        {
                            ApplyResetState();
                        }

                        if (m_Workers.Count == 0)
                        {
                            break;
                        }
                        worker = m_Workers.Dequeue();
                        m_CurrentWorker = worker;
                        m_CurrentStopwatch = Stopwatch.StartNew();
                        // A linked source lets either the caller's token or
                        // CancelCurrent/RequestReset cancel the command. Callers with no
                        // cancellable token get a plain source.
                        m_CurrentCancellation = worker.Options.CancellationToken.CanBeCanceled
                            ? CancellationTokenSource.CreateLinkedTokenSource(worker.Options.CancellationToken)
                            : new CancellationTokenSource();
                    }

                    // The command runs on a clone carrying the internal token. Settings it changes
                    // are copied back to the caller's options only if no reset intervened.
                    var executionOptions = worker.Options.CloneForExecution(m_CurrentCancellation.Token);
                    ReplExecutionResult result = null;
                    try
                    {
                        await RunWorkerInput(executionOptions, worker.Input, worker.ScriptOnly);
                        result = ReplExecutionResult.Success(m_CurrentStopwatch.Elapsed);
                    }
                    catch (TimeoutException e)
                    {
                        result = ReplExecutionResult.TimedOut(e, m_CurrentStopwatch.Elapsed);
                        SafePrint(worker.Options.Writer, e);
                    }
                    catch (OperationCanceledException e)
                    {
                        result = ReplExecutionResult.Canceled(e.Message, m_CurrentStopwatch.Elapsed, e);
                        SafePrint(worker.Options.Writer, e);
                    }
                    catch (Exception e)
                    {
                        result = ReplExecutionResult.Failed(e, m_CurrentStopwatch.Elapsed);
                        SafePrint(worker.Options.Writer, e);
                    }
                    finally
                    {
                        // Fallback that guarantees the task is always completed with some status.
                        if (result == null)
                        {
                            result = ReplExecutionResult.Failed(new InvalidOperationException("REPL指令未产生执行结果。"), m_CurrentStopwatch.Elapsed);
                        }
                        CancellationTokenSource currentCancellation;
                        lock (m_Workers)
                        {
                            bool preservedCompletion = worker.PreserveCompletionGeneration == m_Generation;
                            // A success from an outdated generation is turned into Canceled unless
                            // a hot reload preserved it. Example: the worker has generation 3 and
                            // Reset moves it to 4, so Success becomes Canceled. After Unload to 4,
                            // the preserved value 4 matches, so Success stays. A further reset to
                            // 5 cancels it again. Failures always keep their own status.
                            if (worker.Generation != m_Generation &&
                                result.Status == ReplExecutionStatus.Success &&
                                !preservedCompletion)
                            {
                                result = ReplExecutionResult.Canceled("REPL上下文已重置，本次执行结果已丢弃。", m_CurrentStopwatch.Elapsed);
                            }
                            else if (worker.Generation == m_Generation)
                            {
                                // 兼容状态由主线程维护；正在执行的指令不能改写配置快照。
                                worker.Options.Disable = executionOptions.Disable;
                                // These setting copies run only when no reset happened. Changes
                                // the command made to its cloned options, such as switching work
                                // mode, then reach the caller's options for later commands.
                                worker.Options.WorkMode = executionOptions.WorkMode;
                                worker.Options.MaxOutputLength = executionOptions.MaxOutputLength;
                                worker.Options.MaxOutputCollectionElements = executionOptions.MaxOutputCollectionElements;
                                worker.Options.MaxOutputDepth = executionOptions.MaxOutputDepth;
                                worker.Options.MaxCollectionElements = executionOptions.MaxCollectionElements;
                            }
                            // The current-command fields are cleared before the deferred reset, so
                            // ApplyResetState runs with no current worker, as it requires.
                            m_CurrentStopwatch.Stop();
                            currentCancellation = m_CurrentCancellation;
                            m_CurrentCancellation = null;
                            m_CurrentStopwatch = null;
                            m_CurrentWorker = null;
                            if (m_ResetPending)
                            {
                                ApplyResetState();
                            }
                        }
                        // Disposed outside the lock. A concurrent TryCancel that still holds this
                        // source catches the resulting ObjectDisposedException.
                        currentCancellation.Dispose();
                        // Completed last, so continuations observe an idle context with any
                        // pending reset already applied.
                        worker.Task.SetResult(result);
                    }
                }
            }
            finally
            {
                lock (m_Workers)
                {
                    // Covers a command that was queued after the loop saw an empty queue but
                    // before this flag was cleared. Enqueue saw the flag still set and did not
                    // start a loop, so this block claims the flag again and starts one.
                    m_WorkerRunning = false;
                    // A new worker can enqueue immediately before publishing WorkerRunning=false.
                    // Reclaim its startup token so the newly queued command is never stranded.
                    if (!m_Disposed && m_Workers.Count > 0)
                    {
                        m_WorkerRunning = true;
                        restartAfterIdle = true;
                    }
                }
                if (restartAfterIdle)
                {
                    ProcessWorkers().Coroutine();
                }
            }
        }

        /// <summary>
        /// Routing order: script-only input goes straight to the script runtime. Input the
        /// dispatcher matches runs as a command. Anything else is handled according to the work
        /// mode. m_ActiveWriter is set only for the duration of this call.
        /// </summary>
        private async ETTask RunWorkerInput(ReplOptions options, string input, bool scriptOnly)
        {
            m_ActiveWriter = options.Writer;
            try
            {
                if (scriptOnly)
                {
                    await RunScriptCore(options, input);
                    return;
                }

                if (Dispatcher.Match(input))
                {
                    await Dispatcher.Run(this, options, input);
                    return;
                }

                // 默认入口保持Roslyn脚本。只有"#"和"!"是显式主控指令，不能从"!="推断语言。
                switch (options.WorkMode)
                {
                    // Default mode sends plain input to the Roslyn script runtime.
                    case ReplWorkMode.Default:
                        await RunScriptCore(options, input);
                        return;
                    // Both reflection modes use the expression provider; the flag controls whether
                    // non-public members can be reached.
                    case ReplWorkMode.Reflection:
                        await RunExpressionCore(options, input, false);
                        return;
                    case ReplWorkMode.ReflectionNonPublic:
                        await RunExpressionCore(options, input, true);
                        return;
                    default:
                        // Any other work-mode value fails the command with a Failed status.
                        throw new ArgumentOutOfRangeException(nameof(options.WorkMode), options.WorkMode, "未知的REPL工作模式。");
                }
            }
            finally
            {
                // Cleared even on failure, so output from the writer-less Print overloads after
                // this point is dropped.
                m_ActiveWriter = null;
            }
        }

        private ETTask RunExpressionCore(ReplOptions options, string expression, bool includeNonPublic)
        {
            // The reflection path depends on the command registered under "!" being a
            // ReplExpressionProvider. Any other registration fails the command.
            if (!(Dispatcher.GetCommand("!") is ReplExpressionProvider provider))
            {
                throw new InvalidOperationException("当前REPL派发器未注册标准反射表达式提供者。");
            }
            return provider.RunExpression(this, options, expression, includeNonPublic);
        }

        private async ETTask RunScriptCore(ReplOptions options, string script)
        {
            // These checks also apply to RunScript input, so script execution happens only in
            // Default mode with the Disable flag off. Otherwise a message is printed and the
            // command still counts as a success.
            if (options.WorkMode != ReplWorkMode.Default)
            {
                Print(options.Writer, $"当前REPL工作模式为{options.WorkMode}，仅Default模式允许执行Roslyn脚本。");
                return;
            }
            if (options.Disable)
            {
                Print(options.Writer, $"Script repl is disable.");
                return;
            }
            var runtime = GetOrCreateScriptRuntime();
            await runtime.Run(options, script);
        }

        /// <summary>
        /// The runtime is cached per context until a reset. The global is created first, because
        /// the factory builds the runtime around it. A null result leaves the cache empty, so the
        /// next command tries again.
        /// </summary>
        private IReplScriptRuntime GetOrCreateScriptRuntime()
        {
            if (m_ScriptRuntime != null)
            {
                return m_ScriptRuntime;
            }
            var factory = ScriptRuntimeFactory;
            if (factory == null)
            {
                throw new InvalidOperationException("REPL脚本Runtime尚未配置。");
            }

            var global = GetOrCreateGlobal();
            m_ScriptRuntime = factory.Create(this, global);
            if (m_ScriptRuntime == null)
            {
                throw new InvalidOperationException("REPL脚本Runtime工厂返回了null。");
            }
            return m_ScriptRuntime;
        }

        private object GetOrCreateGlobal()
        {
            // Creation runs under the queue lock, so concurrent callers, such as immediate
            // commands, cannot create two globals. A disposed context throws before any factory
            // call.
            lock (m_Workers)
            {
                if (m_Disposed)
                {
                    throw new ObjectDisposedException(Name, "REPL上下文已经释放。");
                }
                if (m_Global != null)
                {
                    return m_Global;
                }

                var factory = ScriptRuntimeFactory;
                if (factory == null)
                {
                    throw new InvalidOperationException("REPL全局对象工厂尚未配置。");
                }

                var created = factory.CreateGlobal(this);
                if (created == null)
                {
                    throw new InvalidOperationException("REPL全局对象工厂返回了null。");
                }
                // Core只暴露类型边界，而Hotfix工厂是该具体类型的public producer。
                // 判型只写在创建路径中，不能进入每条表达式成员枚举的热路径。
                if (factory.GlobalType != null && !factory.GlobalType.IsInstanceOfType(created))
                {
                    // The object is checked against the factory's declared type once, here at
                    // creation, so later lookups can rely on GlobalType without checking again.
                    throw new InvalidOperationException(
                        $"REPL全局对象类型{created.GetType().FullName}与声明类型{factory.GlobalType.FullName}不兼容。");
                }
                // Cached only after every check passes, so a failed creation is retried on the
                // next access.
                m_Global = created;
                return m_Global;
            }
        }

        /// <summary>
        /// 打印对象
        /// </summary>
        /// <param name="value"></param>
        public void Print(object value)
        {
            // The writer-less overloads write through m_ActiveWriter, which is set only while a
            // queued command runs. Outside that window the output is silently dropped, because
            // every overload tolerates a null writer.
            Print(m_ActiveWriter, value);
        }

        /// <summary>
        /// 打印文本
        /// </summary>
        /// <param name="value"></param>
        public void Print(string value)
        {
            Print(m_ActiveWriter, value);
        }

        /// <summary>
        /// 拼接后打印
        /// </summary>
        /// <param name="format"></param>
        /// <param name="args"></param>
        public void Print(string format, params object[] args)
        {
            Print(m_ActiveWriter, format, args);
        }

        /// <summary>
        /// 打印异常
        /// </summary>
        /// <param name="e"></param>
        public void Print(Exception e)
        {
            Print(m_ActiveWriter, e);
        }

        /// <summary>
        /// 等待并打印ETTask结果
        /// </summary>
        /// <param name="task"></param>
        public ETTask Print(ETTask task)
        {
            return Print(m_ActiveWriter, task);
        }

        protected static void PrintDate(IReplWriter writer)
        {
            // Writes a bracketed timestamp and a tab, so every printed entry begins with a time
            // prefix.
            writer?.Write("[" + DateMgr.Game.GetFormatTime("yyyy/MM/dd HH:mm:ss") + "]:" + "\t");
        }

        /// <summary>
        /// 打印默认格式
        /// </summary>
        /// <param name="value"></param>
        public void Print(IReplWriter writer, object value)
        {
            PrintDate(writer);
            // Objects are formatted by PrettyPrinter, while the string and exception overloads
            // write their values directly.
            writer?.WriteLine(PrettyPrinter.Format(value));
        }

        /// <summary>
        /// 打印文本
        /// </summary>
        /// <param name="value"></param>
        public void Print(IReplWriter writer, string value)
        {
            PrintDate(writer);
            // A null string prints as the literal text "null" rather than an empty line.
            writer?.WriteLine(value ?? "null");
        }

        /// <summary>
        /// 拼接后打印
        /// </summary>
        /// <param name="format"></param>
        /// <param name="args"></param>
        public void Print(IReplWriter writer, string format, params object[] args)
        {
            PrintDate(writer);
            writer?.WriteLine(format, args);
        }

        /// <summary>
        /// 打印异常
        /// </summary>
        /// <param name="e"></param>
        public void Print(IReplWriter writer, Exception e)
        {
            PrintDate(writer);
            writer?.WriteLine(e);
        }

        /// <summary>
        /// 等待并打印ETTask结果
        /// </summary>
        /// <param name="task"></param>
        public async ETTask Print(IReplWriter writer, ETTask task)
        {
            // An exact ETTask has no result, so it is only awaited and nothing is printed.
            if (task.GetType() == typeof(ETTask))
            {
                await task;
                return;
            }

            // Subclasses are handled by walking up to the ETTask<T> base. If no such base exists,
            // the task is just awaited.
            var resultType = GetETTaskResultType(task.GetType());
            if (resultType == null)
            {
                await task;
                return;
            }

            // Closes the generic helper over T so the result can be awaited as an object. For
            // example, an ETTask<int> goes through AwaitETTaskResult<int> and yields a boxed int
            // for Print.
            var awaitMethod = s_AwaitETTaskResultMethod.MakeGenericMethod(resultType);
            var targetTask = (ETTask<object>)awaitMethod.Invoke(null, new object[] { task });
            Print(writer, await targetTask);
        }

        private static Type GetETTaskResultType(Type type)
        {
            while (type != null)
            {
                // Walks the base-type chain until it finds a closed ETTask<>. It returns null when
                // the chain ends without one.
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(ETTask<>))
                {
                    return type.GetGenericArguments()[0];
                }
                type = type.BaseType;
            }
            return null;
        }

        /// <summary>
        /// Resolved once, by name, as a private static method, and reused for every generic Print
        /// call.
        /// </summary>
        private static readonly MethodInfo s_AwaitETTaskResultMethod = typeof(ReplContext)
            .GetMethod(nameof(AwaitETTaskResult), BindingFlags.Static | BindingFlags.NonPublic);

        private static async ETTask<object> AwaitETTaskResult<T>(ETTask<T> task)
        {
            return await task;
        }

        /// <summary>
        /// Snapshot taken under the lock. It reports the running command's work mode, or Default
        /// when idle, and at most 256 characters of its input.
        /// </summary>
        public ReplSessionStatus GetStatus()
        {
            lock (m_Workers)
            {
                var worker = m_CurrentWorker;
                var workMode = worker?.Options.WorkMode ?? ReplWorkMode.Default;
                return new ReplSessionStatus(
                    Name,
                    m_CurrentWorker != null,
                    m_Workers.Count,
                    SummarizeInput(m_CurrentWorker?.Input),
                    m_CurrentStopwatch?.Elapsed ?? TimeSpan.Zero,
                    m_Generation,
                    m_Disposed,
                    workMode);
            }
        }

        /// <summary>
        /// Same snapshot, but the work mode is supplied by the caller instead of being read from
        /// the running command.
        /// </summary>
        public ReplSessionStatus GetStatus(ReplWorkMode workMode)
        {
            lock (m_Workers)
            {
                return new ReplSessionStatus(
                    Name,
                    m_CurrentWorker != null,
                    m_Workers.Count,
                    SummarizeInput(m_CurrentWorker?.Input),
                    m_CurrentStopwatch?.Elapsed ?? TimeSpan.Zero,
                    m_Generation,
                    m_Disposed,
                    workMode);
            }
        }

        /// <summary>
        /// Returns true whenever a command was running when the source was read. The command itself
        /// decides how soon it observes the cancellation.
        /// </summary>
        public bool CancelCurrent()
        {
            CancellationTokenSource cancellation;
            lock (m_Workers)
            {
                cancellation = m_CurrentCancellation;
            }
            if (cancellation == null)
            {
                return false;
            }

            TryCancel(cancellation);
            return true;
        }

        /// <summary>
        /// 供反射REPL内的用户Lambda继承当前执行的超时和取消控制。
        /// 该值会包含主线程取消命令仍在运行时创建的关联CancellationToken。
        /// </summary>
        internal ReplOptions GetLambdaInvocationOptions(ReplOptions fallback)
        {
            // Gives lambdas run during a command the running command's options, cloned with the
            // current token. With no command running, the given fallback is returned unchanged.
            lock (m_Workers)
            {
                if (m_CurrentWorker == null || m_CurrentCancellation == null)
                {
                    return fallback;
                }
                return m_CurrentWorker.Options.CloneForExecution(m_CurrentCancellation.Token);
            }
        }

        /// <summary>
        /// Printing failures are logged and never rethrown, so they cannot break the queue loop or
        /// its result handling.
        /// </summary>
        private void SafePrint(IReplWriter writer, object value)
        {
            try
            {
                switch (value)
                {
                    // Checked before the general Exception case, so diagnostics print only their
                    // message rather than the whole exception object.
                    case ReplDiagnosticException exception:
                        Print(writer, exception.Message);
                        break;
                    case Exception exception:
                        Print(writer, exception);
                        break;
                    case string message:
                        Print(writer, message);
                        break;
                    default:
                        Print(writer, value);
                        break;
                }
            }
            catch (Exception e)
            {
                try
                {
                    Log.Error(e);
                }
                catch
                {
                    // 日志接口自身异常不能再影响队列状态。
                }
            }
        }

        /// <summary>
        /// A null source means nothing to cancel. A disposed source means the command already
        /// finished.
        /// </summary>
        private static void TryCancel(CancellationTokenSource cancellation)
        {
            if (cancellation == null)
            {
                return;
            }
            try
            {
                cancellation.Cancel();
            }
            catch (ObjectDisposedException)
            {
                // 执行路径会主动释放自己的关联token；这是快速完成时的良性竞态。
            }
        }

        /// <summary>
        /// Inputs longer than 256 characters are cut for status display. A 300-character input
        /// becomes its first 256 characters followed by an ellipsis.
        /// </summary>
        private static string SummarizeInput(string input)
        {
            if (string.IsNullOrEmpty(input) || input.Length <= 256)
            {
                return input;
            }
            return input.Substring(0, 256) + "…";
        }

        /// <summary>
        /// Lists the dispatcher's commands first, then the public members of the script global type
        /// that match the same pattern.
        /// </summary>
        public string Help(string pattern = "*")
        {
            StringBuilder builder = new StringBuilder();
            //收集指令
            Dispatcher.Collect(builder, pattern);

            //收集repl
            CollectRepl(builder, pattern);

            return builder.ToString();
        }

        private void CollectRepl(StringBuilder builder, string pattern)
        {
            // The pattern yields one search word and a position. For example, "Get*" searches
            // names starting with "Get", "*Pos" names ending with "Pos" and "*Pos*" names
            // containing "Pos".
            var word = GetMatchWord(pattern);
            var matchType = GetMatchType(pattern);

            builder.AppendLine();
            builder.AppendLine("REPL脚本与反射表达式共享的全局指令：");

            // Uses the factory's declared type, so members can be listed before any global object
            // exists. If no factory is configured, a placeholder line is printed instead.
            var globalType = ScriptRuntimeFactory?.GlobalType;
            if (globalType == null)
            {
                builder.AppendLine("  <Roslyn脚本Runtime尚未配置>");
                return;
            }

            //收集属性
            PropertyInfo[] properties = globalType.GetProperties(
                BindingFlags.Instance | BindingFlags.Public);
            // Sorted by name so the help output is stable across runs.
            Array.Sort(properties, (l, r) => { return string.Compare(l.Name, r.Name); });
            foreach (var item in properties)
            {
                // Property getters also appear in the method list below as get_ methods. Match
                // skips every name starting with get_, so each property is listed once, here.
                if (!Match(item.Name, matchType, word))
                {
                    continue;
                }

                builder.Append("  ");
                GetTypeName(builder, item.PropertyType);
                builder.AppendLine($" {item.Name}");
            }

            //收集方法
            MethodInfo[] methodInfos = globalType.GetMethods(
                BindingFlags.Instance | BindingFlags.Public);
            // Public instance methods include the ones inherited from object, such as ToString.
            Array.Sort(methodInfos, (l, r) => { return string.Compare(l.Name, r.Name); });
            foreach (var item in methodInfos)
            {
                if (!Match(item.Name, matchType, word))
                {
                    continue;
                }

                builder.Append("  ");
                GetTypeName(builder, item.ReturnType);
                builder.Append(' ');
                builder.Append(item.Name);
                builder.Append('(');

                ParameterInfo[] parameterInfos = item.GetParameters();
                for (int i = 0; i < parameterInfos.Length; i++)
                {
                    if (i != 0)
                    {
                        builder.Append(", ");
                    }

                    ParameterInfo parameterInfo = parameterInfos[i];
                    GetTypeName(builder, parameterInfo.ParameterType);
                    builder.Append(' ');
                    builder.Append(parameterInfo.Name);

                    if (parameterInfo.HasDefaultValue)
                    {
                        builder.Append(" = ");
                        // A default value of null is written as the text "null". Other defaults
                        // use their own string form.
                        builder.Append(parameterInfo.DefaultValue ?? "null");
                    }
                }

                builder.Append(')');
                builder.AppendLine();
            }
        }

        /// <summary>
        /// For a generic type, the arity suffix is cut from the name and the direct type arguments
        /// are listed by their simple names. Dictionary&lt;string, int&gt; prints as
        /// "Dictionary&lt;String, Int32&gt;", and a nested generic argument keeps its raw name,
        /// such as "Dictionary`2".
        /// </summary>
        private void GetTypeName(StringBuilder builder, Type type)
        {
            //判断是否泛型
            if (type.IsGenericType)
            {
                builder.Append(type.Name.Substring(0, type.Name.IndexOf('`')));
                builder.Append('<');

                Type[] args = type.GetGenericArguments();
                for (int i = 0; i < args.Length; i++)
                {
                    if (i != 0)
                    {
                        builder.Append(", ");
                    }

                    builder.Append(args[i].Name);
                }
                builder.Append('>');
            }
            else
            {
                builder.Append(type.Name);
            }
        }

        /// <summary>
        /// Comparisons are case-sensitive. An empty or null word matches every name that does not
        /// start with get_.
        /// </summary>
        private bool Match(string name, MatchType type, string word)
        {
            if (name.StartsWith("get_"))
            {
                return false;
            }

            if (string.IsNullOrEmpty(word))
            {
                return true;
            }

            switch (type)
            {
                case MatchType.Head:
                    return name.StartsWith(word);
                case MatchType.Tail:
                    return name.EndsWith(word);
                case MatchType.Middle:
                    return name.Contains(word);
                default:
                    return true;
            }
        }

        /// <summary>
        /// Returns the first piece between asterisks. "A*B" gives "A" and "**" gives an empty word,
        /// which then matches everything.
        /// </summary>
        private string GetMatchWord(string pattern)
        {
            if (string.IsNullOrEmpty(pattern) || pattern == "*")
            {
                return null;
            }

            string[] subname = pattern.Split(new char[] { '*' }, StringSplitOptions.RemoveEmptyEntries);
            if (subname.Length != 0)
            {
                return subname[0];
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// A pattern without a leading "*" is a head match, even with no "*" at all: "Pos" behaves
        /// like "Pos*". A leading "*" gives a tail match, and also a trailing "*" a middle match,
        /// so "**" counts as middle.
        /// </summary>
        private MatchType GetMatchType(string pattern)
        {
            if (string.IsNullOrEmpty(pattern) || pattern == "*")
            {
                return MatchType.All;
            }

            if (!pattern.StartsWith("*"))
            {
                return MatchType.Head;
            }

            if (pattern.EndsWith("*"))
            {
                return MatchType.Middle;
            }

            return MatchType.Tail;
        }
    }
}
