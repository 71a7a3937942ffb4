/*
 * Runs inner RPC commands on any server. The message id selects a command from
 * InnerCommandComponent, the DData arguments are decoded and traced, and the command's result is
 * returned as bytes. Maintenance, a missing command and exceptions are reported as InnerCommand
 * payloads in Data. reply() is called once at the end on every path.
 */
using ETModel;

namespace ETHotfix
{
    [MessageHandler(AppType.AllServer)]
    public class InnerCommandHandler : AMRpcHandler<InnerRequest, InnerResponse>
	{
		protected override async ETTask Run(Session session, InnerRequest request, InnerResponse response, System.Action reply)
		{
            // Same readiness rule as the game service request: an All app still answers before it
            // is ready.
            if (!App.IsReady && App.AppType != AppType.All)
            {
                response.Data = InnerCommand.Server_Maintain;
            }
            else
            {
                ushort msgId = request.MsgId;
                if (!SingleComponent<InnerCommandComponent>.Instance.TryGetValue(msgId, out var command))
                {
                    response.Data = InnerCommand.Server_Command_Missing;
                }
                else
                {
                    try
                    {
                        // Decoding sits inside the try, so malformed argument bytes come back as
                        // Server_Error.
                        DData args = DData.FromBytes(request.Data);

                        Tracer.Inner.Trace("Handle inner command({0}), with args: {1}", msgId, args);

                        DData result = await command.Handle(args);
                        response.Data = result.ToBytes();
                    }
                    catch (System.Exception e)
                    {
                        Log.Error(e);
                        response.Data = InnerCommand.Server_Error;
                    }
                }
            }

            reply();
        }
	}
}
