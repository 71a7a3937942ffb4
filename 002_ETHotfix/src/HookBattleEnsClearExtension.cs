using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// Clear of an idle battle slot, which its callers use to stop the running battle (BeginTime
    /// back to 0) and wipe what the slot held before it is set again.
    /// </summary>
    public static class HookBattleEnsClearExtension
    {
        public static void Clear(this HookBattleEns self)
        {
            foreach (string key in new[] { "bt", "et", "lv", "bs", "tm", "odt", "st", "fg" })
            {
                self.TryRemove(key);
            }
        }
    }
}
