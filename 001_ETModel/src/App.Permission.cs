namespace ETModel
{
    /// <summary>
    /// The debug levels a server's DebugComponent.DebugLevel is compared with.
    /// </summary>
    public static partial class App
    {
        public enum Permission : byte
        {
            /// <summary>
            /// From this level on, players' GM commands run and a shifted game clock is kept over a
            /// restart. The value is guessed: the first level above 0, a server without debugging.
            /// </summary>
            Player = 1,
        }
    }
}
