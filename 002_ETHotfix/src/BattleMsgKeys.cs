namespace ETHotfix
{
    /// <summary>
    /// Battle message names. Each is its own name, as other files read and write the same keys by their literal names.
    /// </summary>
    public static class BattleMsgKeys
    {
        public const string RefreshControlValue = "RefreshControlValue";
    }
}
