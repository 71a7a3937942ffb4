using ETModel;

namespace ETHotfix
{
    public partial class Api
    {
        private static ILegionApi legion;

        /// <summary>
        /// The legions of a server: a zone server reads its ZoneLegionComponent, any other the game's
        /// LegionComponent (as Api.Figure picks its profiles).
        /// </summary>
        public static ILegionApi Legion => legion ??= App.AppType.Is(AppType.Zone) ? new ZoneLegionApi() : new GameLegionApi();
    }
}
