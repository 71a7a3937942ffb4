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
    }
}
