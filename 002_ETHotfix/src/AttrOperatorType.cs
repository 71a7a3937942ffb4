namespace ETHotfix
{
    /// <summary>
    /// How an attribute entry goes onto its group (GlobalAttrHelper.Invoke): Plus adds to it. Number guessed.
    /// </summary>
    public enum AttrOperatorType
    {
        Plus = 1,
    }
}
