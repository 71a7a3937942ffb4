/*
 * Registers object systems that forward the CommandComponent awake and load lifecycle events to
 * the component's own Awake and Load methods.
 */
using System.Collections.Concurrent;
using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class RoleCommandAwakeSystem : AwakeSystem<CommandComponent>
    {
        public override void Awake(CommandComponent self)
        {
            self.Awake();
        }
    }

    [ObjectSystem]
    public class RoleCommandLoadSystem : LoadSystem<CommandComponent>
    {
        public override void Load(CommandComponent self)
        {
            self.Load();
        }
    }
}
