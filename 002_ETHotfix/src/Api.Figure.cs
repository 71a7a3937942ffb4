using ETModel;

namespace ETHotfix
{
    public partial class Api
    {
        private static IFigureApi figure;

        /// <summary>
        /// The player profiles of a server: an area (region) server reads its AreaFigureComponent, a zone
        /// server its ZoneFigureComponent, any other the game-wide FigureComponent.
        /// </summary>
        public static IFigureApi Figure => figure ??= App.AppType.Is(AppType.Region | AppType.Area) ? new AreaFigureApi()
                : App.AppType.Is(AppType.Zone) ? new ZoneFigureApi() : new GameFigureApi();
    }
}
