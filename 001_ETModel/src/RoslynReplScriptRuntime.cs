using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Scripting;
using Microsoft.CodeAnalysis.Scripting;
using Microsoft.CodeAnalysis.Scripting.Hosting;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

namespace ETModel
{
    /// <summary>
    /// 使用Roslyn执行的REPL脚本运行时
    /// </summary>
    public sealed class RoslynReplScriptRuntime : IReplScriptRuntime, System.IDisposable
    {
        /// <summary>
        /// Script.HasReturnValue is non-public, so it is read by reflection; if a Roslyn update
        /// renames it, this is null and reading HasReturnValue throws.
        /// </summary>
        private static readonly MethodInfo s_HasReturnValueMethod = typeof(Script).GetMethod("HasReturnValue", BindingFlags.Instance | BindingFlags.NonPublic);

        private readonly ReplContext m_Context;
        private readonly object m_Global;
        private readonly object m_Options;
        private object m_AssemblyLoader;
        private object m_State;

        public RoslynReplScriptRuntime(ReplContext context, object global, Assembly modelAssembly, Assembly hotfixAssembly, string hotfixFile)
        {
            m_Context = context ?? throw new System.ArgumentNullException(nameof(context));
            m_Global = global ?? throw new System.ArgumentNullException(nameof(global));

            // The hotfix assembly is registered with the loader so scripts that reference its
            // types bind to the instance already loaded in the server rather than loading a second
            // copy from the file.
            var assemblyLoader = new InteractiveAssemblyLoader();
            assemblyLoader.RegisterDependency(hotfixAssembly ?? throw new System.ArgumentNullException(nameof(hotfixAssembly)));
            m_AssemblyLoader = assemblyLoader;

            m_Options = ScriptOptions.Default
                .WithMetadataResolver(ScriptMetadataResolver.Default.WithBaseDirectory(Directory.GetCurrentDirectory()))
                .AddReferences(modelAssembly ?? throw new System.ArgumentNullException(nameof(modelAssembly)))
                .AddReferences(MetadataReference.CreateFromFile(hotfixFile))
                .AddImports("System", "System.Collections.Generic", "System.IO", "System.Linq", "ETModel", "ETHotfix");
        }

        public async ETTask Run(ReplOptions options, string script)
        {
            // The first entry creates the script session; later entries continue from the saved
            // state so variables and usings from earlier entries stay visible.
            var scriptTask = m_State == null
                ? StartScript(script, options)
                : ContinueScript(script, options);

            await scriptTask;

            // Result is read by reflection because the two branches return Task types that differ
            // only by generic argument; a missing state is treated as a failure, not as an empty
            // session.
            m_State = scriptTask.GetType().GetProperty("Result")?.GetValue(scriptTask) ?? throw new System.InvalidOperationException("Roslyn脚本任务没有返回ScriptState。");
            if (HasReturnValue)
            {
                var returnValue = GetReturnValue();
                // An ETTask result is awaited by the context before printing, so asynchronous
                // snippets show their outcome instead of the task object.
                if (returnValue is ETTask etTask)
                {
                    await m_Context.Print(options.Writer, etTask);
                }
                else
                {
                    m_Context.Print(options.Writer, returnValue);
                }
            }
        }

        private Task StartScript(string script, ReplOptions options)
        {
            return CSharpScript
                .Create<object>(script, (ScriptOptions)m_Options, globalsType: m_Global.GetType(), assemblyLoader: (InteractiveAssemblyLoader)m_AssemblyLoader)
                .RunAsync(m_Global, options.CancellationToken);
        }

        private Task ContinueScript(string script, ReplOptions options)
        {
            // ContinueWithAsync with no type argument yields ScriptState<object>, which is why
            // this cast holds.
            return ((Task<ScriptState<object>>)((ScriptState)m_State).ContinueWithAsync(script, cancellationToken: options.CancellationToken));
        }

        private bool HasReturnValue => m_State != null && (bool)s_HasReturnValueMethod.Invoke(((ScriptState)m_State).Script, null);

        private object GetReturnValue()
        {
            return ((ScriptState)m_State).ReturnValue;
        }

        public void Dispose()
        {
            // Dropping the state first lets the next Run start a fresh session instead of
            // continuing this one.
            m_State = null;
            ClearAssemblyLoaderReferences(m_AssemblyLoader);
            (m_AssemblyLoader as System.IDisposable)?.Dispose();
            m_AssemblyLoader = null;
        }

        private static void ClearAssemblyLoaderReferences(object assemblyLoader)
        {
            if (assemblyLoader == null)
            {
                return;
            }

            // These private loader caches are cleared by name so loaded assemblies stop being
            // referenced; any field not found is skipped.
            string[] fieldNames = {
                "_assembliesLoadedFromLocation",
                "_assembliesLoadedFromLocationByFullPath",
                "_loadedAssembliesBySimpleName",
                "_dependenciesWithLocationBySimpleName"
            };
            var loaderType = assemblyLoader.GetType();
            foreach (var fieldName in fieldNames)
            {
                var field = loaderType.GetField(fieldName, BindingFlags.Instance | BindingFlags.NonPublic);
                var collection = field?.GetValue(assemblyLoader);
                collection?.GetType().GetMethod("Clear", BindingFlags.Instance | BindingFlags.Public)?.Invoke(collection, null);
            }
        }
    }
}
