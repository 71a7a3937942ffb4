using System;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The operations on this server as a whole: reloading its Hotfix.dll and shutting it down.
    /// </summary>
    public static class ServerStateComponentSystem
    {
        /// <summary>
        /// Moves this server's open time (App.OpenTime, so the open day counts from it) to time.
        /// </summary>
        public static ETTask SetOpenTime(this ServerStateComponent self, long time)
        {
            App.GameServerConfig.OpenTime = time;
            return ETTask.CompletedTask;
        }

        /// <summary>
        /// The text a refused login gets while the server is in maintenance: the tips the admin
        /// set (App.MaintainTips), else "Server_Maintain".
        /// </summary>
        public static string GetMaintainTips(this ServerStateComponent self)
        {
            return string.IsNullOrEmpty(App.MaintainTips) ? "Server_Maintain" : App.MaintainTips;
        }

        /// <summary>
        /// Loads Hotfix.dll again as a new generation; registering it runs every LoadSystem, so
        /// the components switch to the new code, and the new generation's single-instance parts replace the old.
        /// </summary>
        public static ETTask Reload(this ServerStateComponent self)
        {
            DllHelper.LoadAndRegisterHotfixAssembly();
            Game.EventSystem.Run("HotfixLoad");
            // The outgoing generation is unloaded one step after the switch, once this call has left its code.
            Game.PostFrame(DllHelper.UnloadHotfixAssembly);
            Log.Info($"reloaded {DllHelper.HotfixFile}");
            return ETTask.CompletedTask;
        }

        /// <summary>
        /// Puts the server into maintenance, so players' logins and commands are refused, then
        /// closes the game and ends the process at the next frame.
        /// </summary>
        public static async ETTask Shutdown(this ServerStateComponent self)
        {
            await self.SetState(ServerState.Maintain);
            // the shifted game time is kept for the next start
            if (SingleComponent<DebugComponent>.Instance != null)
                await SingleComponent<DebugComponent>.Instance.Unload();
            Log.Info($"{App.Name} shutting down");
            Game.PostFrame(() =>
            {
                Game.Close();
                Environment.Exit(0);
            });
        }
    }
}
