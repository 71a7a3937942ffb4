using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// Zone theme lifecycle hooks; both forward to ZoneThemeComponentSystem's static Awake and
    /// Load.
    /// </summary>
    [ObjectSystem]
    public class ZoneThemeComponentAwakeSystem : AwakeSystem<ZoneThemeComponent>
    {
        public override void Awake(ZoneThemeComponent self)
        {
            ZoneThemeComponentSystem.Awake(self);
        }
    }

    [ObjectSystem]
    public class ZoneThemeComponentLoadSystem : LoadSystem<ZoneThemeComponent>
    {
        public override void Load(ZoneThemeComponent self)
        {
            ZoneThemeComponentSystem.Load(self);
        }
    }
}
