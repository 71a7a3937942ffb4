/*
 * Handles a player's wrapped C2G_Common request. When the server state is not normal it answers at
 * once with the maintenance payload. Otherwise it decodes request.Data into DData, and a parse
 * failure gets a "Data_Error" reply. A successful decode goes to RoleCommandSystem.ProcessCommand,
 * run inside PlayerComponent.Dispatch for the request's actor, which then owns calling reply.
 */
using System;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 玩家角色的协议处理
    /// </summary>
    [MessageHandler(AppType.Player)]
    public class C2G_CommonHandler : AMRpcHandler<C2G_Common, G2C_Common>
    {
        protected override async ETTask Run(Session session, C2G_Common request, G2C_Common response, Action reply)
        {
            if (!SingleComponent<ServerStateComponent>.Instance.IsNormal)
            {
                response.Data = ResponseUtil.Maintain;
                reply();
            }
            else
            {
                ushort msgId = (ushort)request.MsgId;
                // The command name is looked up before parsing so the error log and the trace
                // lines can show both name and ID.
                string msgName = RoleCommandSystem.GetName(SingleComponent<CommandComponent>.Instance, msgId);
                DData data = null;
                try
                {
                    data = DData.FromProtoBytes(request.Data);
                }
                catch (Exception ex)
                {
                    Log.Error($"解析玩家({RadixHelper.UID(request.ActorId)})指令{msgName}/{msgId}异常，错误日志：{ex}");
                    response.Data = ResponseUtil.CommonErrorBytes("Data_Error");
                    reply();
                    // Returning right after reply ensures a request whose bytes fail to decode
                    // never reaches Dispatch.
                    return;
                }
                Tracer.Command.Trace("Receive role command({0}) from {1}, with args: {2}", msgId, msgName, request.ActorId, data);
                // ProcessCommand receives session, request, response and reply, so sending the
                // answer on this path is its job, not this handler's.
                await SingleComponent<PlayerComponent>.Instance.Dispatch(request.ActorId, async () =>
                {
                    await RoleCommandSystem.ProcessCommand(SingleComponent<CommandComponent>.Instance, session, msgId, data, request, response, reply);
                    Tracer.Command.Trace("Finish role command({0}) of {1}, with args: {2}", msgId, msgName, request.ActorId, data);
                }, msgName, 10000);
            }
        }
    }
}
