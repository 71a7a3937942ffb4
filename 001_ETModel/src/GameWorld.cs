namespace ETModel
{
    /// <summary>
    /// The world data of this server.
    /// </summary>
    public static class GameWorld
    {
        public static readonly World I = new World();
    }
}
