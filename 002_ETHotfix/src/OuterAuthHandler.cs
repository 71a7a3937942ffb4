/*
 * Handles outer authentication. A valid id, time and checksum removes the session's AuthComponent;
 * a bad one calls OnFail if the component is still attached. Unlike the inner handler, no
 * acknowledgement is sent back.
 */
using ETModel;

namespace ETHotfix
{
    [MessageHandler(AppType.AllServer)]
    public class OuterAuthHandler : AMHandler<OuterAuth>
    {
        protected override async ETTask Run(Session session, OuterAuth message)
        {
            if (session.Network.Auth(message.Id, message.Time, message.Checksum))
            {
                session.RemoveComponent<AuthComponent>();
            }
            else
            { 
                AuthComponent component = session.GetComponent<AuthComponent>();
                if (component != null)
                {
                    AuthComponentSystem.OnFail(component);
                }
            }

            await ETTask.CompletedTask;
        }
    }
}
