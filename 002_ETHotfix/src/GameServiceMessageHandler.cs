/*
 * Gate handler for one-way game service messages. While the app is not ready it drops the message
 * with a warning. Otherwise it looks up the proxy for the named service and invokes it with the
 * message id and the decoded DData arguments. Nothing is sent back, so every failure is only
 * logged.
 */
using ETModel;

namespace ETHotfix
{
    [MessageHandler(AppType.Gate)]
    public class GameServiceMessageHandler : AMHandler<GameServiceMessage>
    {
        protected override async ETTask Run(Session session, GameServiceMessage message)
        {
            if (!App.IsReady)
            {
                // The payload is decoded here only so the warning shows readable arguments.
                Log.Warning($"Game server({App.Name}/{App.AppId}) is not ready when handle message({message.MsgId}) of" +
                    $" service({message.Service}), with args: {DData.FromBytes(message.Data)}");
                return;
            }

            PlayServiceComponent component = SingleComponent<PlayServiceComponent>.Instance;
            var proxy = PlayServiceSystem.GetProxy(component, message.Service);
            if (proxy == null)
            {
                Log.Warning($"Area service can't find proxy({message.Service}) of message({message.MsgId})");
                return;
            }

            // Decoding errors and proxy exceptions are caught, so a bad message cannot escape the
            // handler.
            try
            {
                ushort msgId = message.MsgId;
                DData args = DData.FromBytes(message.Data);
                await proxy.Invoke(msgId, args);
            }
            catch (System.Exception e)
            {
                Log.Error(e);
            }
        }
    }
}
