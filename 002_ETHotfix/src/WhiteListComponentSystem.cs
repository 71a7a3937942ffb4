using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The lists start with this host's addresses and the config's white IPs; the Manager and the Center
    /// load the lists of the Admin db, the other servers ask the Center for them (CMD_A2M_LOAD_WHITELIST).
    /// </summary>
    [ObjectSystem]
    public class WhiteListComponentAwakeSystem : AwakeSystem<WhiteListComponent>
    {
        public override void Awake(WhiteListComponent self)
        {
            self.Awake();
            if (App.Config.AppType.Is(AppType.Manager | AppType.Center))
            {
                self.Init().Coroutine();
            }
            else
            {
                self.SyncRemote().Coroutine();
            }
        }
    }

    [ObjectSystem]
    public class WhiteListComponentLoadSystem : LoadSystem<WhiteListComponent>
    {
        public override void Load(WhiteListComponent self)
        {
            self.Load();
        }
    }
}
