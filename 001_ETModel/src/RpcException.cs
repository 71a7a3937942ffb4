using System;

namespace ETModel
{
    /// <summary>
    /// A call that got no answer: Error is the socket error or one of ErrorCode's.
    /// </summary>
    public class RpcException : Exception
    {
        public int Error { get; }

        public RpcException(int error, string message) : base($"Rpc error {error}: {message}")
        {
            this.Error = error;
        }
    }
}
