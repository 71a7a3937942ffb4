using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Scripting;
using Microsoft.CodeAnalysis.Scripting;
using Microsoft.CodeAnalysis.Scripting.Hosting;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Threading;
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
        private object[] m_Submissions = new object[16];

        public RoslynReplScriptRuntime(ReplContext context, object global, Assembly modelAssembly, Assembly hotfixAssembly, string hotfixFile)
        {
            m_Context = context ?? throw new System.ArgumentNullException(nameof(context));
            m_Global = global ?? throw new System.ArgumentNullException(nameof(global));

            // The scripts' assemblies load into a collectible context of their own that binds the
            // hotfix to the instance already loaded in the server rather than loading a second
            // copy from the file (a collectible hotfix can only be referenced from a collectible context).
            m_AssemblyLoader = new SubmissionLoadContext(hotfixAssembly ?? throw new System.ArgumentNullException(nameof(hotfixAssembly)));

            m_Options = ScriptOptions.Default
                .WithMetadataResolver(ScriptMetadataResolver.Default.WithBaseDirectory(Directory.GetCurrentDirectory()))
                .AddReferences(modelAssembly ?? throw new System.ArgumentNullException(nameof(modelAssembly)))
                .AddReferences(MetadataReference.CreateFromFile(hotfixFile))
                .AddImports("System", "System.Collections.Generic", "System.IO", "System.Linq", "ETModel", "ETHotfix");
        }

        public async ETTask Run(ReplOptions options, string script)
        {
            // The first entry starts the script chain; later entries continue it so variables and
            // usings from earlier entries stay visible. A failing entry leaves the chain as it was.
            Script<object> next = m_State == null
                ? CSharpScript.Create<object>(script, (ScriptOptions)m_Options, m_Global.GetType())
                : ((Script<object>)m_State).ContinueWith<object>(script, (ScriptOptions)m_Options);
            System.Func<object[], Task<object>> submission = Load(next);
            // Slot 0 holds the globals, slot N the Nth entry, as Roslyn lays out the submission array.
            int count = 2;
            for (Script previous = next.Previous; previous != null; previous = previous.Previous)
            {
                count++;
            }

            if (m_Submissions.Length < count)
            {
                System.Array.Resize(ref m_Submissions, count * 2);
            }

            m_Submissions[0] = m_Global;
            object returnValue = await submission(m_Submissions);
            m_State = next;
            if (HasReturnValue)
            {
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

        /// <summary>
        /// Compiles one entry, loads it into the scripts' context and returns its submission factory.
        /// </summary>
        private System.Func<object[], Task<object>> Load(Script<object> script)
        {
            Compilation compilation = script.GetCompilation();
            using (var peStream = new MemoryStream())
            {
                var emitted = compilation.Emit(peStream);
                Diagnostic error = emitted.Diagnostics.FirstOrDefault(d => d.Severity == DiagnosticSeverity.Error);
                if (!emitted.Success)
                {
                    throw new CompilationErrorException(error?.ToString() ?? "compilation failed", emitted.Diagnostics);
                }

                peStream.Position = 0;
                Assembly assembly = ((SubmissionLoadContext)m_AssemblyLoader).Add(peStream);
                IMethodSymbol entryPoint = compilation.GetEntryPoint(CancellationToken.None);
                MethodInfo factory = assembly.GetType(entryPoint.ContainingType.MetadataName, true).GetMethod(entryPoint.MetadataName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                return (System.Func<object[], Task<object>>)factory.CreateDelegate(typeof(System.Func<object[], Task<object>>));
            }
        }

        private bool HasReturnValue => m_State != null && (bool)s_HasReturnValueMethod.Invoke(m_State, null);

        public void Dispose()
        {
            // Dropping the state first lets the next Run start a fresh session instead of
            // continuing this one; unloading the scripts' context releases the hotfix they bound.
            m_State = null;
            (m_AssemblyLoader as AssemblyLoadContext)?.Unload();
            m_AssemblyLoader = null;
        }

        /// <summary>
        /// The collectible context of the scripts' assemblies: the hotfix resolves to the loaded
        /// generation, an entry's reference to an earlier entry to that entry's assembly.
        /// </summary>
        private sealed class SubmissionLoadContext : AssemblyLoadContext
        {
            private readonly Assembly m_Hotfix;
            private readonly Dictionary<string, Assembly> m_Submissions = new Dictionary<string, Assembly>();

            public SubmissionLoadContext(Assembly hotfix) : base("Repl", true)
            {
                m_Hotfix = hotfix;
            }

            public Assembly Add(Stream peStream)
            {
                Assembly assembly = LoadFromStream(peStream);
                m_Submissions[assembly.GetName().Name] = assembly;
                return assembly;
            }

            protected override Assembly Load(AssemblyName assemblyName)
            {
                if (assemblyName.Name == m_Hotfix.GetName().Name)
                {
                    return m_Hotfix;
                }

                return m_Submissions.TryGetValue(assemblyName.Name, out Assembly assembly) ? assembly : null;
            }
        }
    }
}
