/*
 * Completes an inner ping round trip by passing the echoed Value to the session's
 * PingInnerComponent. The pong is ignored when no such component is attached.
 */
using ETModel;

namespace ETHotfix
{
	[MessageHandler(AppType.AllServer)]
	public class InnerPongHandler : AMHandler<InnerPong>
    {
		protected override async ETTask Run(Session session, InnerPong message)
		{
            PingInnerComponent component = session.GetComponent<PingInnerComponent>();
            if (component != null)
            {
                PingInnerComponentSystem.Pong(component, message.Value);
            }

            await ETTask.CompletedTask;
		}
	}
}
