/*
 * Handles inner authentication on any server. If the network accepts the id, time and checksum,
 * the session's AuthComponent is removed and InnerAuthed is sent back to the peer. On failure,
 * OnFail is called only if the component is still attached.
 */
using ETModel;

namespace ETHotfix
{
    [MessageHandler(AppType.AllServer)]
    public class InnerAuthHandler : AMHandler<InnerAuth>
    {
        protected override async ETTask Run(Session session, InnerAuth message)
        {
            if (session.Network.Auth(message.Id, message.Time, message.Checksum))
            {
                session.RemoveComponent<AuthComponent>();
                session.Send(new InnerAuthed());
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
