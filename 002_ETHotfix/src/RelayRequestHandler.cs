/*
 * Relays an RPC to the game server named by DistId and copies that server's Error, Message and
 * Data into the relay response. A missing dist config yields Server_Dist_Null. Call failures
 * become InnerCommand payloads, and a single reply() runs at the end.
 */
using ETModel;

namespace ETHotfix
{
    [MessageHandler(AppType.XLRelayer)]
    public class RelayRequestHandler : AMRpcHandler<RelayRequest, RelayResponse>
    {
        protected override async ETTask Run(Session session, RelayRequest request, RelayResponse response, System.Action reply)
        {
            GameServerConfig config = GameServerConfigCategory.Instance.GetDist(request.DistId);
            if (config == null)
            {
                response.Data = InnerCommand.Server_Dist_Null;
            }
            else
            {
                try
                {
                    Session distSession = App.GetSession(config.InnerIPPort);
                    var distResponse = (InnerResponse)await distSession.Call(
                             new InnerRequest { MsgId = request.MsgId, Data = request.Data },
                             useTimer: false);

                    // Error and Message are copied as well as Data, so the caller sees the target
                    // server's own error fields.
                    response.Error = distResponse.Error;
                    response.Message = distResponse.Message;
                    response.Data = distResponse.Data;
                }
                catch (RpcException e)
                {
                    // RpcException codes above 100000 map to Server_Error and the rest to
                    // Server_Connect_Fail; for example, 100001 gives Server_Error, while 100000
                    // gives Server_Connect_Fail.
                    response.Data = e.Error > 100000 ? InnerCommand.Server_Error : InnerCommand.Server_Connect_Fail;
                }
                catch (System.Exception e)
                {
                    response.Data = InnerCommand.Server_Error;
                    Log.Error(e);
                }
            }

            reply();
        }
    }
}
