using ETModel;

namespace ETHotfix
{
    public partial class Api
    {
        private static IFigureApi figure;

        /// <summary>
        /// The player profiles of a server: a game server (an AllServer too, whose players are the game's) the
        /// game-wide FigureComponent, an area (region) server its AreaFigureComponent, a zone server its ZoneFigureComponent.
        /// </summary>
        public static IFigureApi Figure => figure ??= App.AppType.Is(AppType.Game) ? new GameFigureApi()
                : App.AppType.Is(AppType.Region | AppType.Area) ? new AreaFigureApi()
                : App.AppType.Is(AppType.Zone) ? new ZoneFigureApi() : new GameFigureApi();
    }
}
