/*
 * Hooks LadderComponent into the engine lifecycle: Awake sets it up and then starts Init without
 * awaiting, Load reruns the load logic on reload, and each frame forwards to the component's own
 * Update.
 */
using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class LadderComponentAwakeSystem : AwakeSystem<LadderComponent>
    {
        public override void Awake(LadderComponent self)
        {
            LadderComponentSystem.Awake(self);
            // Its season and teams from Redis, then its timers (Init), which no file ran.
            LadderComponentSystem.Init(self).Coroutine();
        }
    }

    [ObjectSystem]
    public class LadderComponentLoadSystem : LoadSystem<LadderComponent>
    {
        public override void Load(LadderComponent self)
        {
            LadderComponentSystem.Load(self);
        }
    }

    [ObjectSystem]
    public class LadderComponentUpdateSystem : UpdateSystem<LadderComponent>
    {
        public override void Update(LadderComponent self)
        {
            // Calls the component's own method, unlike the LadderComponentSystem helpers used
            // above.
            self.Update();
        }
    }
}
