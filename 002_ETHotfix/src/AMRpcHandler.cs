using System;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// A handler of a request: Run fills the response and calls reply to send it. If Run throws
    /// before replying, the response goes back with ERR_RpcFail and the exception's text, so the
    /// caller is never left waiting. A session closed meanwhile gets no reply.
    /// </summary>
    public abstract class AMRpcHandler<Request, Response> : IMHandler where Request : class, IRequest where Response : class, IResponse, new()
    {
        protected abstract ETTask Run(Session session, Request request, Response response, Action reply);

        public void Handle(Session session, object message)
        {
            this.HandleAsync(session, message).Coroutine();
        }

        private async ETVoid HandleAsync(Session session, object message)
        {
            if (!(message is Request request))
            {
                Log.Error($"{this.GetType().Name} takes {typeof (Request).Name}, not {message?.GetType().Name}");
                return;
            }

            int rpcId = request.RpcId;
            long instanceId = session.InstanceId;
            Response response = new Response();
            bool replied = false;

            void Reply()
            {
                if (replied || session.InstanceId != instanceId)
                {
                    return;
                }

                replied = true;
                response.RpcId = rpcId;
                session.Reply(response);
            }

            try
            {
                await this.Run(session, request, response, Reply);
            }
            catch (Exception e)
            {
                Log.Error(e);
                if (!replied)
                {
                    response.Error = ErrorCode.ERR_RpcFail;
                    response.Message = e.ToString();
                    Reply();
                }
            }
        }

        public Type GetMessageType()
        {
            return typeof (Request);
        }
    }
}
