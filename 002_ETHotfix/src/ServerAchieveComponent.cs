/*
 * Hooks ServerAchieveComponent into the Awake and Load events, with each system passing the
 * component to ServerAchieveSystem.
 */
using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class ServerAchieveAwakeSystem : AwakeSystem<ServerAchieveComponent>
    {
        public override void Awake(ServerAchieveComponent self)
        {
            ServerAchieveSystem.Awake(self);
        }
        
    }
    
    [ObjectSystem]
    public class ServerActieveLoadSystem : LoadSystem<ServerAchieveComponent>
    {
        public override void Load(ServerAchieveComponent self)
        {
            ServerAchieveSystem.Load(self);
        }
    }
}
