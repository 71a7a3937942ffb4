namespace ETModel
{
    /// <summary>
    /// Gives the sender to an actor by its id. There is no location service: the actors of a
    /// client's session are on this server, so Get finds one at this server's inner address.
    /// </summary>
    public class ActorLocationSenderComponent : Component
    {
        public ETTask<ActorLocationSender> Get(long actorId)
        {
            return ETTask.FromResult(new ActorLocationSender { ActorId = actorId, Address = App.Config.InnerIPPort });
        }
    }
}
