using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The zone's world data is loaded when the component starts.
    /// </summary>
    [ObjectSystem]
    public class ZoneWorldComponentAwakeSystem : AwakeSystem<ZoneWorldComponent>
    {
        public override void Awake(ZoneWorldComponent self)
        {
            self.Init().Coroutine();
        }
    }
}
