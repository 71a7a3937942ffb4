using System;
using System.IO;
using ETModel;
using Xunit;

namespace Tests
{
    public class AdminTests
    {
        /// <summary>Runs console lines in a fresh REPL session, as ConsoleComponent does, capturing what they print.</summary>
        private static string RunLines(Action<Func<string, ReplExecutionResult>, ReplOptions> lines)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            ReplContext context = ReplContext.Create("AdminTests");
            ReplOptions options = new ReplOptions(new ReplConsoleWriter());
            Console.SetOut(output);
            try
            {
                lines(line =>
                {
                    ETTask<ReplExecutionResult> task = context.Execute(options, line);
                    Assert.True(task.IsCompleted);
                    return task.GetResult();
                }, options);
            }
            finally
            {
                Console.SetOut(console);
                context.Dispose();
            }
            return output.ToString();
        }

        [Fact]
        public void AConsoleLineRunsABuiltinCommandAndPrintsItsResult()
        {
            string output = RunLines((run, options) =>
            {
                Assert.True(run("#replmode(1)").IsSuccess);
                Assert.Equal(ReplWorkMode.Reflection, options.WorkMode);
                // A line no command takes now runs as a reflection expression.
                Assert.True(run("ReplContext.Shared.Name").IsSuccess);
            });
            Assert.Contains("]:\tReflection" + Environment.NewLine, output);
            Assert.Contains("]:\t\"Shared\"" + Environment.NewLine, output);
        }

        [Fact]
        public void BadLinesFailWithTheirMessageAndChangeNothing()
        {
            string output = RunLines((run, options) =>
            {
                Assert.IsType<ReplDiagnosticException>(run("#nosuch").Exception);
                Assert.IsType<ReplDiagnosticException>(run("#replmode(1, 2)").Exception);
                Assert.IsType<ArgumentOutOfRangeException>(run("#replmode(7)").Exception);
                Assert.Equal(ReplWorkMode.Default, options.WorkMode);
                // An immediate command fails the same way, outside the queue.
                Assert.IsType<ArgumentException>(run("#hotfixalc(bogus)").Exception);
                Assert.Equal(ReplExecutionStatus.Failed, run("!Nothing.Here").Status);
            });
            Assert.Contains("]:\t未知的REPL指令：#nosuch" + Environment.NewLine, output);
            Assert.Contains("没有接受参数(1, 2)的重载", output);
            Assert.Contains("REPL工作模式仅支持0、1、2", output);
            Assert.Contains("不支持的Hotfix ALC操作：bogus", output);
            Assert.Contains("当前REPL上下文中不存在名称：Nothing", output);
        }
    }
}
