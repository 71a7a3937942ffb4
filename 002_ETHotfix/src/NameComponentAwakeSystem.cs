using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The name pool is restored from the Common redis when the component starts.
    /// </summary>
    [ObjectSystem]
    public class NameComponentAwakeSystem : AwakeSystem<NameComponent>
    {
        public override void Awake(NameComponent self)
        {
            self.Init().Coroutine();
        }
    }
}
