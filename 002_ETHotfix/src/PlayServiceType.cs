namespace ETHotfix
{
    /// <summary>
    /// Play service numbers (PlayServiceProxyAttribute.Service, IPlayServiceProxy.Service).
    /// </summary>
    public static class PlayServiceType
    {
        /// <summary>
        /// 余烬纷争: the camp war's service, as CampWarInfo.GetService and its area ranking name it.
        /// </summary>
        public const int CAMPWAR = 81;

        /// <summary>
        /// 主题: the theme service, as ThemeServiceProxy (game) registers it and AreaThemeServiceProxy (area) answers it.
        /// </summary>
        public const int Theme = 2;

        /// <summary>
        /// A service's name as the GM pages show it (its number for one without a name here).
        /// </summary>
        public static string GetName(int service)
        {
            switch (service)
            {
                case CAMPWAR: return "余烬纷争";
                case Theme: return "主题";
                default: return service.ToString();
            }
        }
    }
}
