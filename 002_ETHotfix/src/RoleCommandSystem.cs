/*
 * Runs role commands for the player bound to a session. ProcessCommand rejects requests while the
 * server is not in normal state, or when the session's player does not match the request.
 * ProcessCoreAsync then looks up the command by message id, replays a stored response for a cookie
 * already processed, or executes the command between BeginAction and EndAction and serializes the
 * result. Register must map the message id to a category's command first; GetName reads the same
 * name table.
 */
using System;
using ETModel;

namespace ETHotfix
{
    public static class RoleCommandSystem
    {
        public static async ETTask ProcessCommand(this CommandComponent self, Session session, ushort msgId, DData args, C2G_Common request, G2C_Common response, Action reply)
        {
            // The maintenance check comes first, so no player lookup or command work happens while
            // it fails.
            if (SingleComponent<ServerStateComponent>.Instance.IsNormal == false)
            {
                response.Data = ResponseUtil.Maintain;
                reply();
                return;
            }

            var name = self.GetName(msgId);

            var player = session.GetComponent<PlayerProxy>()?.Player;
            // The player must exist, carry the request's actor id and still be bound to this exact
            // session; otherwise the reply carries error 200102.
            if (player == null || player.ActorId != request.ActorId || player.Session?.Session != session)
            {
                Log.Warning($"{request.ActorId} 用户不存在或会话已失效 -> 消息{name}");
                response.Error = 200102;
                response.Data = ResponseUtil.Null;
                reply();
                return;
            }

            Tracer.Command.BeginSample(player.Guid, name);

            // reply runs only after the core has finished, EndAction included, so the response
            // already holds its final data or error.
            await ProcessCoreAsync(self, player, msgId, args, request, response, name);
            reply();

            Tracer.Command.EndSample(player.Guid);
        }

        private static async ETTask ProcessCoreAsync(this CommandComponent self, Player player,  ushort msgId, DData args, C2G_Common request, G2C_Common response, string msgName)
        {
            RoleCommand command = null;
            // An unregistered id returns error 200101 before BeginAction, so no action or save
            // cycle runs.
            if (self.TryGetValue(msgId, ref command) == false)
            {
                response.Error = 200101;
                response.Data = ResponseUtil.Null;

                return;
            }

            if (Tracer.Command.IsAvailable(msgId))
            {
                player.LogInfo($"处理指令{msgName}({args})");
            }
            else if (!Tracer.Command.IsSilent(msgId))
            {
                player.LogInfo($"处理指令{msgName}");
            }
            

            // Status 1 resends the last stored response without executing again; any other status
            // proceeds to execution.
            var processStatus = player.HasRpcCommandProcessed(request.Cookie, request.Retry);
            if (processStatus == 1)
            {
                player.LogWarning($"指令{msgName}({args})已经处理");
                response.Data = player.GetLastCommandResponse().ToProtoBytes();
                return;
            }

            var guid = player.Guid;
            DData result = null;

            try
            {
                player.BeginAction(true);
                Tracer.Command.Sample(guid, "BeginAction");

                await player.TryTriggerHeartBeat();
                Tracer.Command.Sample(guid, "CheckHeartBeat");
                

                result = await command.Execute(player, msgId, args);
                Tracer.Command.Sample(guid, "ProcessCommand");

                // The cookie is marked before PostProcess, whose failures are only logged, so the
                // stored result stands either way.
                player.MarkCommandHasProcessed(request.Cookie, result);

                try
                {
                    command.PostProcess(player, result);
                }
                catch (Exception e)
                {
                    Log.Error(e);
                }
            }
            catch (Exception e)
            {
                // Any failure in the try becomes a Server_Error result that is still recorded
                // under the cookie.
                result = ResponseUtil.CommonError("Server_Error");
                player.MarkCommandHasProcessed(request.Cookie, result);
                player.LogError($"指令{msgName}({args})处理异常，错误日志：{e}");
            }
            finally
            {
                // The finally always ends the process with the current result; a serialization
                // failure substitutes error bytes so Data is never left unset.
                player.Role.EndProcess(result);
                Tracer.Command.Sample(guid, "EndProcess");

                try
                {
                    response.Data = result.ToProtoBytes();
                    Tracer.Command.Sample(guid, "Command.Serialize");
                }
                catch (Exception e)
                {
                    response.Data = ResponseUtil.CommonErrorBytes("Server_Error");
                    player.LogError($"指令{msgName}({args})序列化异常，错误日志：{e}");
                }

                try
                {
                    await player.EndAction(true);
                    Tracer.Command.Sample(guid, "EndAction");
                }
                catch (Exception e)
                {
                    player.LogError($"指令{msgName}({args})保存异常，错误日志：{e}");
                }
            }
        }

        public static string GetName(this CommandComponent self, ushort msgId)
        {
            if (self.Names.TryGetValue(msgId, out string name))
            {
                return name;
            }

            // For example, an unregistered msgId 42 is named 42/unknow.
            return $"{msgId}/unknow";
        }

        public static void Register(this CommandComponent self, ushort category, ushort msgId, string msgName)
        {
            // The category's command must already sit in Commands under the category key; the
            // message id then becomes a second key to that same command.
            if (!self.Commands.TryGetValue(category, out var command))
            {
                Log.Error($"{nameof(RoleCommand)} of {category} is not existed when {nameof(Register)} command {msgName}/{msgId}");
                return;
            }

            // A repeated id with a different name is logged, yet both tables are still
            // overwritten.
            if (self.Names.TryGetValue(msgId, out string oldName))
            {
                if (oldName != msgName)
                {
                    Log.Error($"{nameof(RoleCommand)} of {category} register command {msgId} with different name of {oldName}/{msgName}");
                }
            }
            
            self.Names[msgId] = msgName;
            self.Commands[msgId] = command;
        }
    }
}
