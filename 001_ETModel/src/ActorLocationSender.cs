using System.Net;

namespace ETModel
{
    /// <summary>
    /// Sends messages to one actor over the inner session to the server it is on. Call gives the
    /// request a new RpcId on that session and returns the actor's response.
    /// </summary>
    public class ActorLocationSender
    {
        public long ActorId;

        public IPEndPoint Address;

        public async ETTask<IActorLocationResponse> Call(IActorLocationRequest request)
        {
            return (IActorLocationResponse) await App.GetSession(this.Address).Call(request);
        }

        public ETTask Send(IActorLocationMessage message)
        {
            App.GetSession(this.Address).Send(message);
            return ETTask.CompletedTask;
        }
    }
}
