namespace ETHotfix
{
    /// <summary>
    /// Cultivate sub types (ServerMessageType.RefreshAllAttr's argument) by what changed.
    /// </summary>
    public enum ChangeAttrType
    {
        // Guessed, clear of the numbered cultivate sub types: the shapes' attributes (combat power).
        Combat = 66,
    }
}
