/*
 * Runs the same MessageDispatcherComponentHelper.Load routine when the component is created and
 * again on every load event, so both paths leave the dispatcher in the same state.
 */
using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class MessageDispatcherComponentAwakeSystem : AwakeSystem<MessageDispatcherComponent>
    {
        public override void Awake(MessageDispatcherComponent self)
        {
            MessageDispatcherComponentHelper.Load(self);
        }
    }
    
    [ObjectSystem]
    public class MessageDispatcherComponentLoadSystem : LoadSystem<MessageDispatcherComponent>
    {
        public override void Load(MessageDispatcherComponent self)
        {
            MessageDispatcherComponentHelper.Load(self);
        }
    }
}
