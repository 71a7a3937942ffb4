using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The Manager loads the dist aliases of the Admin db; the other servers ask the Manager for them.
    /// </summary>
    [ObjectSystem]
    public class DistAliasComponentAwakeSystem : AwakeSystem<DistAliasComponent>
    {
        public override void Awake(DistAliasComponent self)
        {
            if (App.Config.AppType.Is(AppType.Manager))
            {
                self.Init().Coroutine();
            }
            else
            {
                self.SyncRemote().Coroutine();
            }
        }
    }
}
