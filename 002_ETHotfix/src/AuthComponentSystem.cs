/*
 * Ties AuthComponent into the entity lifecycle: both awake systems, with and without an int
 * argument, forward to the shared AuthComponentSystem.Awake overloads, and destroy forwards to
 * Destory. Destory cancels any pending timer. OnFail and OnTimeout end the owning session, each
 * with its own error code.
 */
using System.Collections.Generic;
using ETModel;


namespace ETHotfix
{
    [ObjectSystem]
    public class AuthComponentAwakeSystem : AwakeSystem<AuthComponent>
    {
        public override void Awake(AuthComponent self)
        {
            AuthComponentSystem.Awake(self);
        }
    }
    [ObjectSystem]
    public class AuthComponentAwakeSystem2 : AwakeSystem<AuthComponent,int>
    {
        public override void Awake(AuthComponent self, int a)
        {
            AuthComponentSystem.Awake(self,a);
        }
    }

    [ObjectSystem]
    public class AuthComponentDestorySystem: DestroySystem<AuthComponent>
    {
        public override void Destroy(AuthComponent self)
        {
            AuthComponentSystem.Destory(self);
        }
    }
 
        public static partial class AuthComponentSystem
        {
        public static void Destory(this AuthComponent self)
        {
         
            // A Timer of zero means no timer is pending. Resetting it after Remove keeps a
            // repeated Destory from removing the same id twice.
            if (self.Timer != 0)
            {

                TimerComponent.Instance.Remove(self.Timer);
                self.Timer = 0;
            }
        }

        public static void OnFail(this AuthComponent self)
        {
            Session session = self.Parent as Session;
            session.Error = 102013;
            session.Dispose();
        }
        private static void OnTimeout(this AuthComponent self)
        {
            // The timer has already fired, so it is cleared first. If Destory runs after this, it
            // then skips TimerComponent.Remove.
            self.Timer = 0;

            Session session = self.Entity as Session;
            session.Error = 102014;
            session.Dispose();
            
        }
        

    
    }
}
