using System.Runtime.CompilerServices;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// Runs AreaThemeComponentSystem.Awake when the component is created, then starts its themes (Ready).
    /// </summary>
    [ObjectSystem]
    public class AreaThemeComponentAwakeSystem : AwakeSystem<AreaThemeComponent>
    {
        public override void Awake(AreaThemeComponent self)
        {
            AreaThemeComponentSystem.Awake(self);
            self.Ready();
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
