namespace ETHotfix
{
    /// <summary>
    /// Extra message types (Role.AddExtraMessage) under the NOTIFY_ names the unit commands use.
    /// </summary>
    public static class RoleNotifyType
    {
        /// <summary>
        /// A unit's growth changed, sent with its IID: the numbered unit refresh (ExtraMessageType.Unit).
        /// </summary>
        public const int NOTIFY_UNIT_GROW_CHG = ExtraMessageType.Unit;
    }
}
