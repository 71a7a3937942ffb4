/*
 * Forwards the awake event for an ItemHelper to that component's own Awake method.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 道具助手
    /// </summary>
    [ObjectSystem]
    public class ItemHelperAwakeSystem : AwakeSystem<ItemHelper>
    {
        public override void Awake(ItemHelper self)
        {
            self.Awake();
        }
    }
}
