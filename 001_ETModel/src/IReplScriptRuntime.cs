using System;

namespace ETModel
{
    /// <summary>
    /// Runs REPL script entries, keeping the state of earlier entries.
    /// </summary>
    public interface IReplScriptRuntime : IDisposable
    {
        ETTask Run(ReplOptions options, string script);
    }

    /// <summary>
    /// Set by the Hotfix (ReplContext.ConfigureScriptRuntime): makes the script global and runtime.
    /// </summary>
    public interface IReplScriptRuntimeFactory
    {
        Type GlobalType { get; }

        object CreateGlobal(ReplContext context);

        IReplScriptRuntime Create(ReplContext context, object global);
    }
}
