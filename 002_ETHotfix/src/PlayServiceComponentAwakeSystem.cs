using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The game server's play service proxies are made and loaded when the component starts.
    /// </summary>
    [ObjectSystem]
    public class PlayServiceComponentAwakeSystem : AwakeSystem<PlayServiceComponent>
    {
        public override void Awake(PlayServiceComponent self)
        {
            self.Init().Coroutine();
        }
    }
}
