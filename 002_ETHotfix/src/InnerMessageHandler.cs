/*
 * One-way variant of the inner command handler. It runs the command chosen by the message id with
 * the decoded arguments and discards the result. A missing command or an exception is only logged.
 */
using ETModel;

namespace ETHotfix
{
    [MessageHandler(AppType.AllServer)]
	public class InnerMessageHandler : AMHandler<InnerMessage>
	{
		protected override async ETTask Run(Session session, InnerMessage message)
		{
            // Unlike the RPC variant, this drops messages silently before ready, even on an All
            // app.
            if (!App.IsReady)
            {
                return;
            }

            ushort msgId = message.MsgId;
            if (!SingleComponent<InnerCommandComponent>.Instance.TryGetValue(msgId, out var command))
            {
                Log.Warning($"Can't find handler of inner message({msgId})");
                return;
            }

            try
            {
                DData args = DData.FromBytes(message.Data);

                Tracer.Inner.Trace("Handle inner message({0}), with args: {1}", msgId, args);

                await command.Handle(args);
            }
            catch (System.Exception e)
            {
                Log.Error(e);
            }
        }
	}
}
