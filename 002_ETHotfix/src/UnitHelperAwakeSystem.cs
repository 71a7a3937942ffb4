using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// Hooks the framework's Awake lifecycle to UnitHelper.Awake (its skill-site method cache).
    /// </summary>
    [ObjectSystem]
    public class UnitHelperAwakeSystem : AwakeSystem<UnitHelper>
    {
        public override void Awake(UnitHelper self)
        {
            self.Awake();
        }
    }
}
