namespace ETHotfix
{
    /// <summary>
    /// The nodes of a castle model (its head, body, middle and army points), the slots CastleHelper takes as numbers. The numbers are a guess, in order.
    /// </summary>
    public static class CastleInfoType
    {
        public const int Head = 1;
        public const int Body = 2;
        public const int Middle = 3;
        public const int Army = 4;
    }
}
