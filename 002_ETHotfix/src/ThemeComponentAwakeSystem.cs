/*
 * Sends a theme component's awake event to ThemeComponentSystem.Awake.
 */
using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class ThemeComponentAwakeSystem : AwakeSystem<ThemeComponent>
    {
        public override void Awake(ThemeComponent self)
        {
            ThemeComponentSystem.Awake(self);
        }
    }
}
