using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace ETModel
{
    /// <summary>
    /// One connection of a network component. Send and Reply pack a message with the network's
    /// packer; Call also waits for the response with the same RpcId. A received response goes
    /// back to its call, any other message to the network's dispatcher. Disposing the session
    /// closes the connection and fails the calls still waiting with RpcException(Error).
    /// </summary>
    public sealed class Session : Entity
    {
        /// <summary>
        /// How long a call with a timer waits for its response.
        /// </summary>
        public const int RpcTimeout = 30 * 1000;

        private static int RpcId;

        private readonly Dictionary<int, ETTask<IResponse>> calls = new Dictionary<int, ETTask<IResponse>>();

        public AChannel Channel { get; set; }

        public NetworkComponent Network => this.Parent as NetworkComponent;

        /// <summary>
        /// Why the session closed: a socket error, or one of ErrorCode's.
        /// </summary>
        public int Error { get; set; }

        public IPEndPoint RemoteAddress => this.Channel.RemoteAddress;

        public void Run(byte[] packet)
        {
            ushort opcode = BitConverter.ToUInt16(packet, 0);
            Type type = OpcodeTypes.GetType(opcode);
            if (type == null)
            {
                Log.Error($"unknown opcode {opcode} from {this.RemoteAddress}");
                return;
            }

            object message = this.Network.MessagePacker.DeserializeFrom(type, packet, 2, packet.Length - 2);
            if (message is IResponse response)
            {
                if (this.calls.Remove(response.RpcId, out ETTask<IResponse> call))
                {
                    call.SetResult(response);
                }

                return;
            }

            this.Network.MessageDispatcher.Dispatch(this, opcode, message);
        }

        public void Send(IMessage message, bool flush = true)
        {
            if (this.IsDisposed)
            {
                return;
            }

            Type type = message.GetType();
            ushort opcode = OpcodeTypes.GetOpcode(type);
            if (opcode == 0)
            {
                throw new Exception($"{type.Name} has no opcode");
            }

            this.Channel.Send(opcode, this.Network.MessagePacker.SerializeTo(message), flush);
        }

        public void Reply(IResponse message)
        {
            this.Send(message);
        }

        /// <summary>
        /// Sends the request and waits for its response. A response with an error still comes
        /// back; a closed session or, with the timer, no answer in RpcTimeout throws RpcException.
        /// </summary>
        public ETTask<IResponse> Call(IRequest request, bool useTimer = true)
        {
            ETTask<IResponse> call = ETTask.Create<IResponse>(true);
            if (this.IsDisposed)
            {
                call.SetException(new RpcException(ErrorCode.ERR_SessionDisposed, $"{request.GetType().Name} on a closed session"));
                return call;
            }

            int rpcId = ++RpcId;
            request.RpcId = rpcId;
            this.calls.Add(rpcId, call);
            this.Send(request);

            if (useTimer)
            {
                NetworkComponent network = this.Network;
                long instanceId = this.InstanceId;
                Task.Delay(RpcTimeout).ContinueWith(_ => network.Post(() => this.Timeout(instanceId, rpcId, request)));
            }

            return call;
        }

        private void Timeout(long instanceId, int rpcId, IRequest request)
        {
            if (this.InstanceId != instanceId || !this.calls.Remove(rpcId, out ETTask<IResponse> call))
            {
                return;
            }

            call.SetException(new RpcException(ErrorCode.ERR_RpcTimeout, $"{request.GetType().Name} to {this.RemoteAddress} got no response"));
        }

        /// <summary>
        /// Closes the connection: the session is disposed.
        /// </summary>
        public void Close()
        {
            this.Dispose();
        }

        public override void Dispose()
        {
            if (this.IsDisposed)
            {
                return;
            }

            long id = this.Id;
            NetworkComponent network = this.Network;
            base.Dispose();
            network?.Remove(id);

            if (this.Error != 0)
            {
                Log.Info($"session {id} of {this.Channel?.RemoteAddress} closed, error {this.Error}");
            }

            int error = this.Error != 0 ? this.Error : ErrorCode.ERR_SessionDisposed;
            foreach (ETTask<IResponse> call in new List<ETTask<IResponse>>(this.calls.Values))
            {
                call.SetException(new RpcException(error, $"session to {this.Channel?.RemoteAddress} closed"));
            }

            this.calls.Clear();
        }
    }
}
