namespace ETHotfix
{
    /// <summary>
    /// Where the chat logs number the bullet-chat rooms: room n is reported as channel BulletRoom + n,
    /// apart from the chat channels (ChatChannel, 0 to 6).
    /// </summary>
    public enum BaseChatRoom
    {
        // Guessed from the caller (DA.LogChat): clear of the chat channels.
        BulletRoom = 100,
    }
}
