namespace ETHotfix
{
    public static partial class Language
    {
        /// <summary>
        /// The data error keys by number (Language.Data.Get(0): a request's data is wrong). Only 0 is
        /// used; it is the plain data error.
        /// </summary>
        public static class Data
        {
            private static readonly string[] s_Keys = { DATA_ERROR };

            public static string Get(int index)
            {
                return s_Keys[index];
            }
        }
    }
}
