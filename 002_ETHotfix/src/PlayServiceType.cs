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
    }
}
