namespace ETHotfix
{
    public partial class ThemesConfig
    {
        /// <summary>
        /// What a theme's CondType/CondValue (and CondType2/CondValue2) test; ActivityUnlock checks
        /// them together with ActivitiesCondType, so the two share one numbering. The first commit
        /// ships no config data: the numbers are a guess, in order.
        /// </summary>
        public enum ThemeCond
        {
            None = 0,
            Lv = 1,         // role level at least CondValue
            Charge = 2,     // total charged at least CondValue
        }
    }
}
