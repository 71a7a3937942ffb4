using System.Runtime.CompilerServices;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// Runs AreaThemeComponentSystem.Awake when the component is created.
    /// </summary>
    [ObjectSystem]
    public class AreaThemeComponentAwakeSystem : AwakeSystem<AreaThemeComponent>
    {
        public override void Awake(AreaThemeComponent self)
        {
            AreaThemeComponentSystem.Awake(self);
        }
    }

    /// <summary>
    /// Runs AreaThemeComponentSystem.Load again when the hotfix reloads.
    /// </summary>
    [ObjectSystem]
    public class AreawThemeComponentLoadSystem : LoadSystem<AreaThemeComponent>
    {
        public override void Load(AreaThemeComponent self)
        {
            AreaThemeComponentSystem.Load(self);
        }
    }
}
