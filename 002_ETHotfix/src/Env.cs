namespace ETHotfix
{
    /// <summary>
    /// Record types (see RecordKey) of the draw: Record for the one-off draw records, RecordDraw for
    /// those kept per draw type.
    /// </summary>
    public static class Env
    {
        // The numbers are guessed, after those of RecordKey.
        public static class Record
        {
            public const int FirstReplacedRaceDraw = 1770;
            public const int LastDimmingAll = 1771;
            public const int ShapeDrawTwoMinCount = 1772;
            public const int SssBountyAndRecord = 1773;
        }

        public static class RecordDraw
        {
            public const int IronMan = 1774;
        }
    }
}
