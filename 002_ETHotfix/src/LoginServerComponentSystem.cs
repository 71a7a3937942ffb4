/*
 * Lifecycle hooks for LoginServerComponent. On awake it runs the static Awake and then starts Init
 * without awaiting it, so awake returns before Init finishes; on load it calls Load with false.
 */
using ETModel;

namespace ETHotfix
{
    [ObjectSystem]
    public class LoginServerAwakeSystem : AwakeSystem<LoginServerComponent>
    {
        public override void Awake(LoginServerComponent self)
        {
            LoginServerComponentSystem.Awake(self);
            self.Init().Coroutine();
        }
    }

    [ObjectSystem]
    public class LoginServerLoadSystem : LoadSystem<LoginServerComponent>
    {
        public override void Load(LoginServerComponent self)
        {
            LoginServerComponentSystem.Load(self, false);
        }
    }
}
