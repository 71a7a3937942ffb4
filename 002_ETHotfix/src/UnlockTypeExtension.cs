using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// IsUnlock, DoUnlock, SetUnlock and UnlockHelper.GetConfig as the callers that name an UnlockType call them: the
    /// type's number is the unlock config id (Role.IsUnlock).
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

        public static void DoUnlock(this Role role, UnlockType type)
        {
            role.DoUnlock((int)type);
        }

        public static void SetUnlock(this Role role, UnlockType type, bool flag = true)
        {
            role.SetUnlock((int)type, flag);
        }

        public static ETTask DoUnlock(this Player player, UnlockType type, bool isDebug = false)
        {
            return player.DoUnlock((int)type, isDebug);
        }

        public static UnlockConfig GetConfig(this UnlockHelper self, UnlockType type, bool showTip = true)
        {
            return self.GetConfig((int)type, showTip);
        }
    }
}
