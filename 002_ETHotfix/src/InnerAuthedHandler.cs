/*
 * Final step of inner authentication: receiving InnerAuthed removes the session's AuthComponent,
 * ending its pending authentication state.
 */
using ETModel;

namespace ETHotfix
{
	[MessageHandler(AppType.AllServer)]
	public class InnerAuthedHandler : AMHandler<InnerAuthed>
	{
		protected override async ETTask Run(Session session, InnerAuthed message)
		{
            session.RemoveComponent<AuthComponent>();

            await ETTask.CompletedTask;
        }
	}
}
