/*
 * Drives the script console. A helper loads a Hotfix generation, lets ReplComponent install the
 * script runtime and feeds lines to one ReplContext while Console output is captured. The tests
 * then search that text for the printed results. Variables declared on one line stay visible to
 * later lines of the same context, and a line that fails to compile does not stop the lines after
 * it.
 */
using System;
using System.IO;
using ETModel;
using Xunit;

namespace Tests
{
    public class ReplTests
    {
        /// <summary>Loads a Hotfix generation as the start does, lets its ReplComponent install the script runtime, and runs console lines in a fresh session.</summary>
        private static string RunScriptLines(Action<Func<string, ReplExecutionResult>> lines)
        {
            DllHelper.RegisterModelAssembly();
            DllHelper.LoadAndRegisterHotfixAssembly();
            ComponentFactory.Create<ReplComponent>();
            // The real console writer is saved so the finally block can restore it, even when an
            // assertion inside the lines throws.
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            ReplContext context = ReplContext.Create("ReplTests");
            // Results reach the captured text through this writer and Console.Out, which is
            // redirected just below.
            ReplOptions options = new ReplOptions(new ReplConsoleWriter());
            Console.SetOut(output);
            try
            {
                lines(line =>
                {
                    ETTask<ReplExecutionResult> task = context.Execute(options, line);
                    // Execute has to finish synchronously here: a pending task fails the test
                    // instead of being awaited.
                    Assert.True(task.IsCompleted);
                    return task.GetResult();
                });
            }
            finally
            {
                Console.SetOut(console);
                context.Dispose();
                // The other tests run on the Hotfix they reference: it is the registered one again.
                Game.EventSystem.Add("ETHotfix", typeof (ETHotfix.Repl).Assembly);
            }
            // The captured text is read only after the console has been restored and the context
            // disposed.
            return output.ToString();
        }

        [Fact]
        public void AScriptLineRunsInTheLoadedGenerationAndKeepsItsVariables()
        {
            string output = RunScriptLines(run =>
            {
                Assert.True(run("1+2").IsSuccess);
                Assert.True(run("typeof(Repl).Assembly.Location").IsSuccess);
                Assert.True(run("var x = 5;").IsSuccess);
                Assert.True(run("x*2").IsSuccess);
            });
            // Each result is printed as "]:" followed by a tab, the value and a newline; for
            // example "1+2" prints "]:\t3".
            Assert.Contains("]:\t3" + Environment.NewLine, output);
            // The assembly location prints as a quoted string equal to the Hotfix file the helper
            // just loaded, so the script ran against that generation.
            Assert.Contains($"]:\t\"{DllHelper.HotfixFile}\"" + Environment.NewLine, output);
            // 10 is x = 5 from the earlier line, doubled.
            Assert.Contains("]:\t10" + Environment.NewLine, output);
        }

        [Fact]
        public void ALineThatDoesNotCompileReportsItsErrorAndTheNextRuns()
        {
            string output = RunScriptLines(run =>
            {
                Assert.True(run("var y = 4;").IsSuccess);
                // "y +" is incomplete, so its status is Failed and its compiler error goes to the
                // captured output.
                Assert.Equal(ReplExecutionStatus.Failed, run("y +").Status);
                Assert.True(run("y + 1").IsSuccess);
            });
            Assert.Contains("error CS1733", output);
            // 5 is y = 4 plus 1, so y survived the failed line in between.
            Assert.Contains("]:\t5" + Environment.NewLine, output);
        }
    }
}
