namespace ETHotfix
{
    /// <summary>
    /// Extra message types (Player.AddExtraMessage) of the collections: an item update, a collection
    /// and a collection stele. The numbers are guessed, apart from ExtraMessageType's.
    /// </summary>
    public enum NotifyType
    {
        ItemUpdate = 20,
        Collection = 40,
        CollectStele = 41,
    }
}
