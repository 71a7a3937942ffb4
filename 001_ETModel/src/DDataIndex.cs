namespace ETModel
{
    /// <summary>
    /// The keys of a DData that carries its values by position.
    /// </summary>
    public static class DDataIndex
    {
        // guessed: "p1", as the positional fields "p1", "p2", ... of other data are named
        public const string P1 = "p1";
    }
}
