using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The unlock condition of a theme or an activity (CondType/CondValue, numbered as
    /// ThemesConfig.ThemeCond and ActivitiesCondType). No condition always passes.
    /// </summary>
    public static class ActivityUnlock
    {
        public static bool IsUnlock(Role role, int condType, int condValue)
        {
            switch (condType)
            {
                case (int)ThemesConfig.ThemeCond.None:
                    return true;
                case (int)ThemesConfig.ThemeCond.Lv:
                    return role.Level >= condValue;
                case (int)ThemesConfig.ThemeCond.Charge:
                    return role.Charge.TotalCharged >= condValue;
                default:
                    // ActivitiesCondType.PassLevel/PassExtraLevel read the role's passed levels
                    // (Role.TotalPassLevel, not there yet): until then they stay locked.
                    return false;
            }
        }
    }
}
