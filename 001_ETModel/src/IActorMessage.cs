namespace ETModel
{
    /// <summary>
    /// Messages meant for an actor rather than for the session's own handlers; the location ones
    /// find the actor through where it is registered.
    /// </summary>
    public interface IActorMessage : IMessage
    {
    }

    public interface IActorRequest : IActorMessage, IRequest
    {
    }

    public interface IActorResponse : IResponse
    {
    }

    public interface IActorLocationMessage : IActorRequest
    {
    }

    public interface IActorLocationRequest : IActorRequest
    {
    }

    public interface IActorLocationResponse : IActorResponse
    {
    }
}
