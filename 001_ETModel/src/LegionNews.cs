namespace ETModel
{
    /// <summary>
    /// 军团动态: the kinds of news a legion's news log (LegionNewsHandler) keeps; the numbers are
    /// guessed from the callers.
    /// </summary>
    public static class LegionNews
    {
        public const int Create = 1;
        public const int Rename = 2;
        public const int Quit = 3;
    }
}
