/*
 * Runs test battles from text files read under ../Logs/BattleTest, either one battle with battle
 * logging forced on or bulk benchmarks. Each entry point reads its file through GetText, returns
 * early on empty text, and awaits BattleProcess.CheckBattleEnd before creating anything. The local
 * benchmarks parse the text into a new DData per battle, build a battle field with
 * AnalyzeFullData, tag it with an IsTest key and start it without waiting. A pooled RefCounter,
 * retained once per battle, runs its zero action after the last callback; that action disposes the
 * counter and logs the totals. BenchmarkBattles2 instead queues the raw data to
 * BattleServerComponent.
 */
namespace ETHotfix
{
    public static class BattleTest
    {
        /// <summary>
        /// The path is relative to the process working directory. A missing file is logged and
        /// yields an empty string, and so does an empty file. Every caller here treats either case
        /// as a reason to stop.
        /// </summary>
        public static string GetText(string name)
        {
            var filePath = $"../Logs/BattleTest/{name}.txt";
            if (!System.IO.File.Exists(filePath))
            {
                ETModel.Log.Error($"不存在战斗测试文件路径:{filePath}");
                return string.Empty;
            }
            var text = System.IO.File.ReadAllText(filePath);
            return text;
        }
        public static async ETModel.ETVoid BenchmarkBattles(int count)
        {
            var testText = GetText("Benchmark");
            if (string.IsNullOrEmpty(testText)) return;
            // Awaited before any battle is built, so the run starts only once this check has
            // finished.
            await ETModel.SingleEntity<BattleMgr>.Instance.BattleProcess.CheckBattleEnd();

            ETModel.Log.Warning($"开始{count}场战斗测试");
            var startTime = ETModel.DateMgr.Game.Now;
            int fail = 0;
            var refCounter = ETModel.Pool<ETModel.RefCounter>.Take();
            // The zero action runs when the last Release brings the count to zero, so the summary
            // is logged only after every started battle has reported. fail is captured by the
            // closure and read at that moment.
            refCounter.SetZeroAction(() =>
            {
                refCounter.Dispose();
                ETModel.Log.Warning($"压力战斗测试完成: 总次数：{count}, 失败次数：{fail}, 总测试时间：{ETModel.DateMgr.Game.Now - startTime}秒");
            });
            var firstTestKey = string.Empty;
            // All references are retained up front, so a battle that finishes early cannot drop
            // the count to zero while the loop is still starting others.
            refCounter.Retain(count);
            for (int i = 0; i < count; i++)
            {
                var no = i + 1;
                // Each iteration parses testText again, giving AnalyzeFullData its own DData for
                // every battle.
                var battleField = ETModel.SingleEntity<BattleMgr>.Instance.BattleProcess.AnalyzeFullData(new ETModel.DData(testText));
                if (i == 0)
                {
                    // The key is fixed from the first battle's type and the start time, so all
                    // battles of one run share a prefix and differ only by the suffix -1, -2 and
                    // so on appended below.
                    firstTestKey = $"Benchmark-{battleField.BattleType}-{ETModel.DateMgr.Game.GetTimeDesc(startTime, "MMdd-HH_mm_ss")}";
                }
                battleField.BattleInfo.Other.SetString("IsTest", $"{firstTestKey}-{no}");
                // Coroutine starts the battle without awaiting it, so the loop submits all count
                // battles back to back. The callback counts a false result as a failure and
                // releases one reference.
                BattleHelper.RunBattle(battleField, battleField.BattleInfo.Level, null, (result) =>
                {
                    if (!result) fail++;
                    refCounter.Release();
                }).Coroutine();
            }
        }
        /// <summary>
        /// 第一阶段诊断：只量化战斗生产、队列状态和提交成本，不修改战斗配置与运行时的并发模式。
        /// </summary>
        public static async ETModel.ETVoid BenchmarkBattlePipeline(int count)
        {
            var testText = GetText("Benchmark");
            if (string.IsNullOrEmpty(testText)) return;
            await ETModel.SingleEntity<BattleMgr>.Instance.BattleProcess.CheckBattleEnd();

            ETModel.Log.Warning($"开始{count}场战斗流水线诊断");
            var startTime = ETModel.DateMgr.Game.Now;
            // Stopwatch timestamps measure this run's wall time for throughput, separately from
            // the DateMgr time used only in the test key.
            var pipelineStart = System.Diagnostics.Stopwatch.GetTimestamp();
            // The three phase sums hold raw Stopwatch ticks and are converted to milliseconds
            // once, after the loop.
            long dataCreateTicks = 0;
            long analyzeTicks = 0;
            long runTicks = 0;
            long runningSampleCount = 0;
            // Sampled once per submitted battle: queue depth from Executor.I.Count, in-flight
            // battles from GetBattleCount, compared against the executor's thread count.
            int executorIdleSamples = 0;
            int runningLowSamples = 0;
            int maxRunning = 0;
            int maxWaiting = 0;
            int fail = 0;
            var refCounter = ETModel.Pool<ETModel.RefCounter>.Take();
            refCounter.SetZeroAction(() =>
            {
                refCounter.Dispose();
                var elapsedMilliseconds = GetElapsedMilliseconds(pipelineStart);
                // Example: 200 battles done 4000 ms after pipelineStart give 200 * 1000.0 / 4000 =
                // 50.00 per second.
                ETModel.Log.Warning($"战斗流水线诊断完成: 总次数:{count}, 失败次数:{fail}, 总耗时:{elapsedMilliseconds:F2}ms, " +
                                    $"吞吐:{count * 1000.0 / elapsedMilliseconds:F2}场/秒");
            });
            var firstTestKey = string.Empty;
            refCounter.Retain(count);
            var threadCount = ETModel.Executor.I.ThreadNum;
            for (int i = 0; i < count; i++)
            {
                var no = i + 1;
                var step = System.Diagnostics.Stopwatch.GetTimestamp();
                var data = new ETModel.DData(testText);
                dataCreateTicks += System.Diagnostics.Stopwatch.GetTimestamp() - step;

                step = System.Diagnostics.Stopwatch.GetTimestamp();
                var battleField = ETModel.SingleEntity<BattleMgr>.Instance.BattleProcess.AnalyzeFullData(data);
                analyzeTicks += System.Diagnostics.Stopwatch.GetTimestamp() - step;
                if (i == 0) firstTestKey = $"Benchmark-{battleField.BattleType}-{ETModel.DateMgr.Game.GetTimeDesc(startTime, "MMdd-HH_mm_ss")}";
                battleField.BattleInfo.Other.SetString("IsTest", $"{firstTestKey}-{no}");

                step = System.Diagnostics.Stopwatch.GetTimestamp();
                BattleHelper.RunBattle(battleField, battleField.BattleInfo.Level, null, (result) =>
                {
                    if (!result) fail++;
                    refCounter.Release();
                }).Coroutine();
                // Covers only the time until RunBattle hands control back to the loop, not the
                // battle running to its end.
                runTicks += System.Diagnostics.Stopwatch.GetTimestamp() - step;

                var waiting = ETModel.Executor.I.Count;
                var running = ETModel.SingleEntity<BattleMgr>.Instance.GetBattleCount();
                if (waiting == 0) executorIdleSamples++;
                // A sample counts as low when fewer battles are in flight than the executor has
                // threads.
                if (running < threadCount) runningLowSamples++;
                maxWaiting = System.Math.Max(maxWaiting, waiting);
                maxRunning = System.Math.Max(maxRunning, running);
                runningSampleCount += running;
            }
            // This production summary is logged right after the loop without waiting for the
            // battles; the completion line comes later from the zero action.
            var dataCreateMilliseconds = GetElapsedMilliseconds(dataCreateTicks, false);
            var analyzeMilliseconds = GetElapsedMilliseconds(analyzeTicks, false);
            var runMilliseconds = GetElapsedMilliseconds(runTicks, false);
            ETModel.Log.Warning($"战斗生产阶段诊断: 数量:{count}, 线程:{threadCount}, " +
                                $"解析:{dataCreateMilliseconds:F2}ms({dataCreateMilliseconds / count:F2}ms/场), " +
                                $"建战斗:{analyzeMilliseconds:F2}ms({analyzeMilliseconds / count:F2}ms/场), " +
                                $"提交:{runMilliseconds:F2}ms({runMilliseconds / count:F2}ms/场), " +
                                $"Executor空队列:{executorIdleSamples}/{count}, " +
                                $"在途不足线程数:{runningLowSamples}/{count}, " +
                                $"平均在途:{runningSampleCount / (double)count:F2}, 最大在途:{maxRunning}, 最大等待:{maxWaiting}");
        }

        /// <summary>
        /// With isStartTimestamp true, value is a start timestamp and the ticks elapsed since then
        /// are converted; with false, value is already a tick count. Example: 25,000 ticks at a
        /// Frequency of 10,000,000 give 25,000 * 1000.0 / 10,000,000 = 2.5 ms.
        /// </summary>
        private static double GetElapsedMilliseconds(long value, bool isStartTimestamp = true)
        {
            var ticks = isStartTimestamp ?
                System.Diagnostics.Stopwatch.GetTimestamp() - value :
                value;
            return ticks * 1000.0 / System.Diagnostics.Stopwatch.Frequency;
        }
        public static async ETModel.ETVoid BenchmarkBattles2(int count)
        {
            var testText = GetText("Benchmark2");
            if (string.IsNullOrEmpty(testText)) return;
            await ETModel.SingleEntity<BattleMgr>.Instance.BattleProcess.CheckBattleEnd();

            ETModel.Log.Warning($"开始{count}场战斗测试");
            var startTime = ETModel.DateMgr.Game.Now;
            var refCounter = ETModel.Pool<ETModel.RefCounter>.Take();
            refCounter.SetZeroAction(() =>
            {
                refCounter.Dispose();
                ETModel.Log.Warning($"压力战斗测试完成: 总次数：{count}, 总测试时间：{ETModel.DateMgr.Game.Now - startTime}秒");
            });
            refCounter.Retain(count);
            // One timestamp string is shared by the whole run, and each task's TestKey appends its
            // 1-based number to it.
            var allTestKey = ETModel.DateMgr.Game.GetTimeDesc(startTime, "MMdd-HH_mm_ss");
            for (int i = 0; i < count; i++)
            {
                var no = i + 1;
                // Started without awaiting, so all tasks are queued at once. Each task releases
                // one reference when its response arrives.
                DoBenchmarkTask2(testText, refCounter, $"{allTestKey}-{no}", no).Coroutine();
            }
        }
        /// <summary>
        /// Sends the benchmark data to the battle server queue and waits for the reply. A null
        /// response logs 0 seconds, and 0 is also the default passed for PassTime. The reference is
        /// released only after the await returns.
        /// </summary>
        static async ETModel.ETVoid DoBenchmarkTask2(string text, ETModel.RefCounter refCounter, string testKey, int no)
        {
            var benchData = new ETModel.DData(text);
            // TestKey is set only when a key is given; BenchmarkBattles2 always passes one.
            if (!string.IsNullOrEmpty(testKey)) benchData.SetString("TestKey", testKey);
            var resp = await ETModel.SingleComponent<BattleServerComponent>.Instance.EnqueueTask(benchData);
            var passTime = resp?.QueryFloat("PassTime", 0) ?? 0;
            ETModel.Log.Warning($"第{no}场战斗结束, 实际战斗共计 {passTime} 秒");
            refCounter.Release();
        }

        public static async ETModel.ETVoid TestBattle(string name)
        {
            var testText = GetText(name);
            if (string.IsNullOrEmpty(testText)) return;
            await ETModel.SingleEntity<BattleMgr>.Instance.BattleProcess.CheckBattleEnd();
            // The global PrintBattleLog flag is saved, forced on for this one battle, and put back
            // after the awaited battle completes.
            var enableLog = GlobalConstant.PrintBattleLog;
            GlobalConstant.PrintBattleLog = true;
            var battleField = ETModel.SingleEntity<BattleMgr>.Instance.BattleProcess.AnalyzeFullData(new ETModel.DData(testText));
            battleField.BattleInfo.Other.SetString("IsTest",
                $"{name}-{battleField.BattleType}-{ETModel.DateMgr.Game.GetTimeDesc(ETModel.DateMgr.Game.Now, "MMdd-HH_mm_ss")}");
            // Unlike the benchmarks, this awaits the battle, so the completion message and the
            // flag restore come after it ends.
            await BattleHelper.RunBattle(battleField, battleField.BattleInfo.Level);
            ETModel.Log.Warning("测试战斗完成！");
            GlobalConstant.PrintBattleLog = enableLog;
        }
    }
}
