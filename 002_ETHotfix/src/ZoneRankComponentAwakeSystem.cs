using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The zone's rank handlers are made when the component starts.
    /// </summary>
    [ObjectSystem]
    public class ZoneRankComponentAwakeSystem : AwakeSystem<ZoneRankComponent>
    {
        public override void Awake(ZoneRankComponent self)
        {
            self.Awake();
        }
    }
}
