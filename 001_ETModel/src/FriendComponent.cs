namespace ETModel
{
    /// <summary>
    /// 好友: the friends' commands of the players on this server (FriendComponentSystem); their
    /// friends, applicants and chats are kept in Redis.
    /// </summary>
    public class FriendComponent : SingleComponent<FriendComponent>
    {
        /// <summary>
        /// Picks the friends suggested to a player.
        /// </summary>
        public readonly FriendSelector Selector = new FriendSelector();
    }
}
