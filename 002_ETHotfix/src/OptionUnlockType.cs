namespace ETHotfix
{
    /// <summary>
    /// Options a role unlocks (UnlockConfig ids, checked with Role.IsUnlock).
    /// </summary>
    public enum OptionUnlockType
    {
        // Guessed from the one caller (ARankHandler.CheckRule): the UnlockConfig id of the
        // ranking boards; the number is not known (one no literal IsUnlock call uses).
        Rank = 3,
    }
}
