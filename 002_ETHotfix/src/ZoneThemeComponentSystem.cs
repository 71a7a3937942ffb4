/*
 * Hooks ZoneThemeComponent into the object lifecycle. Awake runs the synchronous setup and then
 * starts the Init-then-Ready sequence without awaiting it, so Awake returns first. Load forwards
 * to the static system.
 */
using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class ZoneThemeComponentAwakeSystem : AwakeSystem<ZoneThemeComponent>
    {
        public override void Awake(ZoneThemeComponent self)
        {
            ZoneThemeComponentSystem.Awake(self);
            StartAsync(self).Coroutine();
        }

        /// <summary>
        /// The saved theme modules come back (Init), then the themes start (Ready).
        /// </summary>
        private static async ETVoid StartAsync(ZoneThemeComponent self)
        {
            await self.Init();
            self.Ready();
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
