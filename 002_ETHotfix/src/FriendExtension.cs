using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 好友: a role's friend list and each friend's daily point flags (FriendComponentSystem).
    /// </summary>
    public static class FriendExtension
    {
        /// <summary>
        /// The most friends a role may have (guessed from the callers: the daily point cap is 20 and
        /// four may be locked).
        /// </summary>
        public const int MAX_FRIEND = 50;

        /// <summary>
        /// The most pending requests and blocked players a role keeps (guessed).
        /// </summary>
        public const int MAX_APPLY = 50;

        public const int MAX_BLACK = 50;

        // The bag keys of the flags are guessed.
        private const string KEY_LOCK = "lock";
        private const string KEY_POINT_SEND = "ps";
        private const string KEY_POINT_RECV = "pr";
        private const string KEY_HAS_POINT = "hp";

        public static bool IsFull(FriendContainer friends)
        {
            return friends.Count >= MAX_FRIEND;
        }

        public static bool IsFriend(Role role, string guid)
        {
            return role.Friends.Contains(guid);
        }

        public static Friend GetFriend(Role role, string guid)
        {
            return role.Friends.Get(guid);
        }

        /// <summary>
        /// Adds the friend with its bag ("time", "dist"); with a figure, the client is sent it as a
        /// new friend (MSG_FRIEND_BIND).
        /// </summary>
        public static void AddFriend(Role role, string guid, DData data, DData figure = null)
        {
            role.Friends.New(guid, data);
            if (figure != null)
            {
                role.SendMessage(MSGID.MSG_FRIEND_BIND, new DData(guid, figure));
            }
        }

        public static void RemoveFriend(Role role, string guid)
        {
            role.Friends.Remove(guid);
        }

        /// <summary>
        /// The figure of a friend as the client shows it, set into source (a new bag when none).
        /// </summary>
        public static DData BuildFriendFigure(DData source, DData figure)
        {
            source ??= new DData();
            if (figure != null)
            {
                foreach (var item in figure)
                {
                    source.Set(item.Key, item.Value);
                }
            }
            return source;
        }

        public static DData BuildFriendFigure(this DData figure)
        {
            return BuildFriendFigure(null, figure);
        }

        /// <summary>
        /// Reads the count of pending requests and sends it to the client.
        /// </summary>
        public static void LoadFriendApplyVersion(Role role)
        {
            LoadFriendApplyVersionAsync(role).Coroutine();
        }

        private static async ETVoid LoadFriendApplyVersionAsync(Role role)
        {
            long version = await SingleComponent<FriendComponent>.Instance.GetApplyVersion(role.Guid);
            role.SendFriendApplyVersion(version);
        }

        public static void SendFriendApplyVersion(this Role role, long version)
        {
            // The key is guessed: "v" as in the chat push (MSG_FRIEND_CHAT).
            role.SendMessage(MSGID.MSG_FRIEND_APPLY, new DData("v", version));
        }

        public static bool IsLocked(Friend friend)
        {
            return friend.GetBoolean(KEY_LOCK);
        }

        public static void SetLocked(Friend friend, bool value)
        {
            friend.SetBoolean(KEY_LOCK, value);
        }

        /// <summary>
        /// Whether a point was sent to this friend today.
        /// </summary>
        public static bool IsPointSend(Friend friend)
        {
            return friend.GetBoolean(KEY_POINT_SEND);
        }

        public static void SetPointSend(Friend friend, bool value)
        {
            friend.SetBoolean(KEY_POINT_SEND, value);
        }

        /// <summary>
        /// Whether the point from this friend was claimed today.
        /// </summary>
        public static bool IsPointRecv(Friend friend)
        {
            return friend.GetBoolean(KEY_POINT_RECV);
        }

        public static void SetPointRecv(Friend friend, bool value)
        {
            friend.SetBoolean(KEY_POINT_RECV, value);
        }

        /// <summary>
        /// Whether this friend sent a point today.
        /// </summary>
        public static bool HasPoint(Friend friend)
        {
            return friend.GetBoolean(KEY_HAS_POINT);
        }

        public static void SetHasPoint(Friend friend, bool value)
        {
            friend.SetBoolean(KEY_HAS_POINT, value);
        }

        /// <summary>
        /// A point sent today and not claimed yet.
        /// </summary>
        public static bool HasNewPoint(Friend friend)
        {
            return HasPoint(friend) && !IsPointRecv(friend);
        }

        /// <summary>
        /// The point flags are of the day: the daily reset clears them (the lock stays).
        /// </summary>
        public static void UpdateDaily(this FriendContainer self)
        {
            foreach (var friend in self.Values)
            {
                SetPointSend(friend, false);
                SetPointRecv(friend, false);
                SetHasPoint(friend, false);
            }
        }
    }
}
