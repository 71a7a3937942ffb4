namespace ETModel
{
    /// <summary>
    /// Handles a push sent to a player under its Name (PlayerComponent.Push(guid, Name, args)): it
    /// runs on the player's role.
    /// </summary>
    public abstract class IPushHandler
    {
        public abstract string Name { get; }

        public abstract ETTask Run(Role role, DData args);
    }
}
