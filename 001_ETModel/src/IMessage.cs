namespace ETModel
{
    /// <summary>
    /// A message on a session. A request carries the RpcId its response is matched by; a response
    /// carries the error code (0 for success) and its text.
    /// </summary>
    public interface IMessage
    {
    }

    public interface IRequest : IMessage
    {
        int RpcId { get; set; }
    }

    public interface IResponse : IMessage
    {
        int Error { get; set; }

        string Message { get; set; }

        int RpcId { get; set; }
    }
}
