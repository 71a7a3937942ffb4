/*
 * Sets up a REPL for the hotfix layer: Awake stores options, and both Awake and Load call
 * ReplSystem.Load, which installs this layer's command provider and script runtime factory into
 * shared static state. Run then evaluates input through ReplContext.Shared.
 */
using System;
using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class ReplComponentAwakeSystem : AwakeSystem<ReplComponent>
    {
        public override void Awake(ReplComponent self)
        {
            // Options is set before Load because Run reads it for every input.
            self.Options = new ReplOptions(new ReplLogWriter(), true, ReplWorkMode.Hotfix);
            ReplSystem.Load(self);
        }
    }

    [ObjectSystem]
    public class ReplComponentLoadSystem : LoadSystem<ReplComponent>
    {
        public override void Load(ReplComponent self)
        {
            ReplSystem.Load(self);
        }
    }

    public static class ReplSystem
    {
        public static void Load(this ReplComponent self)
        {
            ReplDispatcher.Default.ReplaceCommand(new ReplCommandProvider());
            ReplContext.ConfigureScriptRuntime(new ReplScriptRuntimeFactory());
            // Unload follows both replacements, on every Awake and Load.
            ReplContext.Unload();
        }

        public static ETTask Run(this ReplComponent self, string input)
        {
            return ReplContext.Shared.Run(self.Options, input);
        }

        private sealed class ReplScriptRuntimeFactory : IReplScriptRuntimeFactory
        {
            public Type GlobalType => typeof(Repl);

            public object CreateGlobal(ReplContext context)
            {
                return new Repl(context);
            }

            public IReplScriptRuntime Create(ReplContext context, object global)
            {
                // The runtime receives ReplComponent's assembly, the event system's ETHotfix entry
                // and the hotfix file path.
                return new RoslynReplScriptRuntime(context, global, typeof(ReplComponent).Assembly, Game.EventSystem.Get("ETHotfix"), DllHelper.HotfixFile);
            }
        }
    }
}
