using ETModel;

namespace ETHotfix
{
    public partial class Api
    {
        private static IPlayerApi player;

        /// <summary>
        /// The players of every server: a game server serves its own players itself and relays to
        /// the others' game servers (GamePlayerApi); any other server sends every request to the
        /// player's dist (NonGamePlayerApi).
        /// </summary>
        public static IPlayerApi Player => player ??= App.AppType.Is(AppType.Game) ? new GamePlayerApi() : new NonGamePlayerApi();
    }
}
