/*
 * RPC counterpart of the game service message. It routes the request to the named service proxy
 * and returns the proxy's DData result as bytes. Every path ends at the single reply() call,
 * carrying either that result or an InnerCommand payload for maintenance, missing service, or
 * server error.
 */
using ETModel;

namespace ETHotfix
{
    [MessageHandler(AppType.Gate)]
    public class GameServiceRequestHandler : AMRpcHandler<GameServiceRequest, InnerResponse>
    {
        protected override async ETTask Run(Session session, GameServiceRequest request, InnerResponse response, System.Action reply)
        {
            // An app whose type is All serves requests even before it is ready; any other type
            // answers Server_Maintain.
            if (!App.IsReady && App.AppType != AppType.All)
            {
                response.Data = InnerCommand.Server_Maintain;
            }
            else
            {
                PlayServiceComponent component = SingleComponent<PlayServiceComponent>.Instance;
                var proxy = PlayServiceSystem.GetProxy(component, request.Service);
                if (proxy == null)
                {
                    response.Data = InnerCommand.Server_Game_Service_Error;
                }
                else
                {
                    try
                    {
                        ushort msgId = request.MsgId;
                        DData args = DData.FromBytes(request.Data);
                        DData result = await proxy.Invoke(msgId, args);
                        response.Data = result.ToBytes();
                    }
                    catch (System.Exception e)
                    {
                        Log.Error(e);
                        // Failures travel in Data, not in response.Error, so callers must inspect
                        // the payload.
                        response.Data = InnerCommand.Server_Error;
                    }
                }
            }

            reply();
        }
    }
}
