namespace ETHotfix
{
    /// <summary>
    /// Where a special unit lands when it is given (the magic type AddSpecialUnit takes).
    /// </summary>
    public enum UnitStateType
    {
        /// <summary>
        /// 在背包 (1, as the other special unit gifts pass it; a guess)
        /// </summary>
        InBag = 1,
    }
}
