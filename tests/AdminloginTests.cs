/*
 * One test starts a center server's scene on a global redis and stores a gift type and one code of
 * that type under fresh keys. It then exchanges the code twice, from two guids. The first exchange
 * answers the type and the second answers Code_Other_Used. Run drives the frame loop until a task
 * completes.
 */
using System.IO;
using System.Threading;
using ETHotfix;
using ETModel;
using Xunit;

namespace Tests
{
    public class AdminloginTests
    {
        /// <summary>
        /// A fresh scene of a center server with the Model and Hotfix (their redis scripts) and the global
        /// redis on a database of its own.
        /// </summary>
        private static void StartWithGlobalRedis()
        {
            string settings = Path.GetTempFileName();
            File.WriteAllText(settings, @"{ ""Servers"": [ { ""AppId"": 1, ""AppType"": ""Center"" } ],
                ""Redis"": [ { ""AppId"": 1, ""Type"": ""Global"", ""Host"": ""127.0.0.1"", ""Port"": 6380, ""DbNo"": 11 } ] }");
            SynchronizationContext.SetSynchronizationContext(OneThreadSynchronizationContext.Instance);
            // Touching the scene and closing it leaves a fresh scene for the components added
            // below.
            _ = Game.Scene;
            Game.Close();
            Game.EventSystem.Add("ETModel", typeof (Game).Assembly);
            Game.EventSystem.Add("ETHotfix", typeof (GiftCodeComponentSystem).Assembly);
            Game.Scene.AddSingleton<OptionComponent, string[]>(new[] { "--appId", "1", "--appType", "Center" });
            Game.Scene.AddSingleton<ServerConfigComponent>().Load(settings);
            File.Delete(settings);
            Game.Scene.AddSingleton<RedisComponent>();
        }

        private static ETTask Run(ETTask task)
        {
            // SpinUntil runs one frame per check and fails the test if the task is still pending
            // after 10000 ms.
            Assert.True(SpinWait.SpinUntil(() => { Game.Update(); return task.IsCompleted; }, 10000));
            return task;
        }

        /// <summary>
        /// The cast back holds because Run returns the task it was given.
        /// </summary>
        private static T Run<T>(ETTask<T> task) => ((ETTask<T>) Run((ETTask) task)).GetResult();

        [Fact]
        public void AGiftCodeIsExchangedForItsTypeOnceAndThenAnswersUsed()
        {
            StartWithGlobalRedis();
            try
            {
                new GiftCodeConfigCategory().EndInit();
                GiftCodeComponent gifts = ComponentFactory.Create<GiftCodeComponent>();
                // A fresh type, e.g. an id ending in 042 gives "9942", which is the value the type
                // answer must equal.
                string type = "99" + IdGenerater.GenerateId() % 1000;
                string code = "T" + IdGenerater.GenerateId();
                Run(Redis.GLOBAL.SetHashAsync("gift_data", type, "{\"limit\":1,\"times\":1}"));
                Run(Redis.GLOBAL.SetHashAsync("gift_code", code, "{\"t\":\"" + type + "\"}"));

                DData args = new DData("guid", "g1" + code, "code", code, "group", 1, "channel", 1, "time", 100L);
                Assert.Equal(int.Parse(type), Run(gifts.CMD_G2D_EXCHANGE_CODE(args)).QueryInt("type"));
                // A different guid with the same code is the second exchange.
                DData again = Run(gifts.CMD_G2D_EXCHANGE_CODE(new DData("guid", "g2" + code, "code", code, "group", 1, "channel", 1, "time", 100L)));
                Assert.Equal("Code_Other_Used", ErrType.GetErrorDesc(again));
            }
            finally
            {
                // Closing in finally keeps this scene from leaking into the next test, even on a
                // failed assert.
                Game.Close();
            }
        }
    }
}
