/*
 * Connects PlayerComponent to the awake and load lifecycle by forwarding each event to the
 * component's own Awake and Load.
 */
using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class PlayerComponentAwakeSystem : AwakeSystem<PlayerComponent>
    {
        public override void Awake(PlayerComponent self)
        {
            self.Awake();
        }
    }

    [ObjectSystem]
    public class PlayerComponentLoadSystem : LoadSystem<PlayerComponent>
    {
        public override void Load(PlayerComponent self)
        {
            self.Load();
        }
    }
}
