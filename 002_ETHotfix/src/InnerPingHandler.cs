/*
 * Answers an inner ping by echoing its Value back on the same session inside an InnerPong.
 */
using ETModel;

namespace ETHotfix
{
	[MessageHandler(AppType.AllServer)]
	public class InnerPingHandler : AMHandler<InnerPing>
	{
		protected override async ETTask Run(Session session, InnerPing message)
		{
			session.Send(new InnerPong { Value = message.Value });
            await ETTask.CompletedTask;
        }
	}
}
