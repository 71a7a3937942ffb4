using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// IsUnlock as the callers that name an UnlockType call it: the type's number is the unlock
    /// config id (Role.IsUnlock).
    /// </summary>
    public static class UnlockTypeExtension
    {
        public static bool IsUnlock(this Role role, UnlockType type)
        {
            return role.IsUnlock((int)type);
        }

        public static bool IsUnlock(this Player player, UnlockType type)
        {
            return player.Role.IsUnlock((int)type);
        }
    }
}
