namespace ETHotfix
{
    /// <summary>
    /// The kinds of debris items (an item's ChildType when its ItemType is Debris).
    /// </summary>
    public enum DebrisType
    {
        // Guessed: the collection piece kind is the only one the code names.
        Collect = 1,
    }
}
