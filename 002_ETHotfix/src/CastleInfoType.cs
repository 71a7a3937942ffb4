namespace ETHotfix
{
    /// <summary>
    /// The nodes of a castle model (its head, body, middle and army points). The numbers are a guess, in order.
    /// </summary>
    public enum CastleInfoType
    {
        Head = 1,
        Body = 2,
        Middle = 3,
        Army = 4,
    }
}
