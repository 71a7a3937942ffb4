/*
 * Checks that the server achievement component reads scores and holders back from a shared redis
 * hash when it is added to the scene. The fact writes a temporary settings file naming one Game
 * server and one Common redis. It boots a fresh scene with the Model and Hotfix assemblies, then
 * adds the option, timer, server config and redis singletons, in that order. It then seeds the
 * hash, adds the component and polls until its awake load fills Scores. The hash key is removed
 * and the scene is closed whether the asserts pass or not.
 */
using System.IO;
using ETHotfix;
using ETModel;
using Xunit;

namespace Tests
{
    public class WdataTests
    {
        [Fact]
        public void TheServerAchievementsComeBackFromTheirRedisHashOnAwake()
        {
            string settings = Path.GetTempFileName();
            File.WriteAllText(settings, @"{ ""Servers"": [ { ""AppId"": 1, ""AppType"": ""Game"", ""DistId"": 1 } ], ""Redis"": [ { ""AppId"": 1, ""Type"": ""Common"", ""Host"": ""127.0.0.1"", ""Port"": 6380, ""DbNo"": 14 } ] }");
            _ = Game.Scene;
            Game.Close();
            Game.EventSystem.Add("ETModel", typeof (Game).Assembly);
            Game.EventSystem.Add("ETHotfix", typeof (ServerAchieveSystem).Assembly);
            Game.Scene.AddSingleton<OptionComponent, string[]>(new[] { "--appId", "1", "--appType", "Game" });
            Game.Scene.AddSingleton<TimerComponent>();
            Game.Scene.AddSingleton<ServerConfigComponent>().Load(settings);
            Game.Scene.AddSingleton<RedisComponent>();
            File.Delete(settings);
            try
            {
                // The value "1500,g1" stored under member "9" is expected back as score 1500 and
                // holder g1 under key 9.
                ETTask save = Redis.COMMON.SafeSetHashAsync(ServerAchieveComponent.HASH_KEY, "9", "1500,g1");
                Assert.True(Frames.Pump(save));
                ServerAchieveComponent achieve = Game.Scene.AddSingleton<ServerAchieveComponent>();
                ETTask loaded = WhenLoaded(achieve);
                Assert.True(Frames.Pump(loaded), "timed out");
                Assert.Equal(1500L, achieve.Scores[9]);
                Assert.Equal("g1", achieve.Holders[9]);
            }
            finally
            {
                Assert.True(Frames.Pump(Redis.COMMON.RemoveKeyAsync(ServerAchieveComponent.HASH_KEY)));
                Game.Close();
            }
        }

        private static async ETTask WhenLoaded(ServerAchieveComponent achieve)
        {
            // The loop only ends once the awake load has put at least one score in, so an empty
            // hash leaves the pump's timeout as its end.
            while (achieve.Scores.Count == 0)
            {
                await SingleComponent<TimerComponent>.Instance.WaitAsync(1);
            }
        }
    }
}
