using System;

namespace ETModel
{
    /// <summary>
    /// Which side builds a play service proxy: the game server or the area server.
    /// </summary>
    public enum AAppType
    {
        GamePlay,
        AreaPlay,
    }

    /// <summary>
    /// Marks a play service proxy of a service type. The server role named decides the side:
    /// area roles (Area, AreaWeb, CampWarArea, and AllServer, which holds them) build it on the
    /// area server, every other role on the game server.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class PlayServiceProxyAttribute : Attribute
    {
        public readonly AAppType AppType;
        public readonly int Service;

        public PlayServiceProxyAttribute(AppType appType, int service)
        {
            this.AppType = appType.Is(ETModel.AppType.Area | ETModel.AppType.AreaWeb | ETModel.AppType.CampWarArea)? AAppType.AreaPlay : AAppType.GamePlay;
            this.Service = service;
        }
    }
}
