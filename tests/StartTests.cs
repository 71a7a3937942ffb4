/*
 * Checks start-up pieces. Hotfix generations load into separate contexts, and unloading the
 * outgoing one is counted. OptionComponent parses command-line options through its object system.
 * Actions posted to the frame queue run on the next frame. Test parallelization is disabled for
 * the whole assembly because these tests and the other test classes share static state such as
 * Game.EventSystem, Game.Scene and the registered Hotfix.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using ETModel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void HotfixLoadsInNewGenerationsAndTheOldOneIsUnloaded()
        {
            DllHelper.RegisterModelAssembly();
            DllHelper.LoadAndRegisterHotfixAssembly();
            // A generation an earlier test loaded is the outgoing one now: unloaded, none is pending.
            DllHelper.UnloadHotfixAssembly();
            // The generation just loaded is the one registered under "ETHotfix".
            Assembly first = Game.EventSystem.Get("ETHotfix");
            Assert.Equal("Hotfix", first.GetName().Name);
            Assert.Equal(DllHelper.HotfixFile, first.Location);
            // The loaded file sits under a .hotfix path, not at the build output location.
            Assert.Contains(Path.Combine(".hotfix", ""), DllHelper.HotfixFile);
            // Right after the unload, no outgoing context is held.
            Assert.Null(DllHelper.GetLastContext());

            // ConfigComponent's awake system lives in the Hotfix: found there by its attribute, it runs.
            ConfigComponent config = ComponentFactory.Create<ConfigComponent>();
            Assert.NotEmpty(config.AllConfig);
            // Every config category is an instance of a type from the first generation, so the
            // configs were built by that generation's code.
            Assert.All(config.AllConfig.Values, category => Assert.Same(first, category.GetType().Assembly));

            // Loading again makes a second generation, and the first becomes the outgoing one held
            // as the last context.
            DllHelper.LoadAndRegisterHotfixAssembly();
            Assembly second = Game.EventSystem.Get("ETHotfix");
            Assert.NotSame(first, second);
            // Each generation's file lives in its own directory, so the two directories differ.
            Assert.NotEqual(Path.GetDirectoryName(first.Location), Path.GetDirectoryName(second.Location));
            Assert.NotNull(DllHelper.GetLastContext());

            // The counter is read before the unload so the test can check that it grows by exactly
            // one.
            long unloadedBefore = DllHelper.GetHotfixLoadContextStatus().UnloadedContexts;
            DllHelper.UnloadHotfixAssembly();
            Assert.Null(DllHelper.GetLastContext());
            Assert.Equal(unloadedBefore + 1, DllHelper.GetHotfixLoadContextStatus().UnloadedContexts);

            // A second unload with nothing pending changes nothing.
            DllHelper.UnloadHotfixAssembly();
            Assert.Equal(unloadedBefore + 1, DllHelper.GetHotfixLoadContextStatus().UnloadedContexts);
        }

        [Fact]
        public void OptionComponentIsAwakenedByItsObjectSystem()
        {
            DllHelper.RegisterModelAssembly();
            // "--appId 7 --appType Gate" parses into AppId 7 and AppType.Gate.
            OptionComponent option = ComponentFactory.Create<OptionComponent, string[]>(new[] { "--appId", "7", "--appType", "Gate" });
            Assert.Equal(7, option.Options.AppId);
            Assert.Equal(AppType.Gate, option.Options.AppType);
            // A non-numeric appId makes creation throw.
            Assert.ThrowsAny<System.Exception>(() => ComponentFactory.Create<OptionComponent, string[]>(new[] { "--appId", "x" }));
        }

        [Fact]
        public void ActionsPostedDuringAFrameRunInTheNextFrame()
        {
            List<string> ran = new List<string>();
            Game.PostFrame(() =>
            {
                ran.Add("a");
                // Posted while the first frame is running, so it belongs to the frame after it.
                Game.PostFrame(() => ran.Add("b"));
            });
            // This action throws, yet FrameUpdate still returns and the assertions after it run.
            Game.PostFrame(() => throw new System.Exception("logged, not thrown"));

            // The first frame runs only actions posted before it: "a" runs, and "b" waits.
            Game.FrameUpdate();
            Assert.Equal(new[] { "a" }, ran);
            // The second frame runs "b", which was posted during the first.
            Game.FrameUpdate();
            Assert.Equal(new[] { "a", "b" }, ran);
        }
    }
}
