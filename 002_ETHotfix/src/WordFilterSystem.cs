/*
 * Name and text checks for WordFilterComponent, each passing straight to the PlayerHelper
 * singleton; none of them reads the player argument. The Verify methods wrap PlayerHelper's
 * synchronous answer in an already completed ETTask, so callers await them the same way as
 * CheckMessage, while IsLegalName answers at once.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The name and text checks of the players' requests: each answers null when the text may be used,
    /// else the error key (by PlayerHelper's checks of its format, length and banned words).
    /// </summary>
    public static partial class WordFilterSystem
    {
        /// <summary>
        /// Unlike the Verify methods, this gives a plain bool rather than an awaitable error key,
        /// so it cannot report why a name was refused.
        /// </summary>
        public static bool IsLegalName(this WordFilterComponent self, string name)
        {
            return SingleComponent<PlayerHelper>.Instance.IsLegalName(name);
        }

        public static ETTask<string> VerifyRoleName(this WordFilterComponent self, Player player, string name)
        {
            // No asynchronous wait happens here: PlayerHelper's check has already run when the
            // task is returned, and the task only carries its answer (null or the error key).
            return ETTask.FromResult(SingleComponent<PlayerHelper>.Instance.VerifyName(name));
        }

        public static ETTask<string> VerifyTeamName(this WordFilterComponent self, Player player, string name)
        {
            return ETTask.FromResult(SingleComponent<PlayerHelper>.Instance.VerifyTeamName(name));
        }

        public static ETTask<string> VerifyLegionName(this WordFilterComponent self, Player player, string name)
        {
            return ETTask.FromResult(SingleComponent<PlayerHelper>.Instance.VerifyLegionName(name));
        }

        public static ETTask<string> VerifyLegionNotice(this WordFilterComponent self, Player player, string text)
        {
            return ETTask.FromResult(SingleComponent<PlayerHelper>.Instance.VerifyLegionNotice(text));
        }

        public static ETTask<string> VerifyLegionSlogan(this WordFilterComponent self, Player player, string text)
        {
            return ETTask.FromResult(SingleComponent<PlayerHelper>.Instance.VerifyLegionSlogan(text));
        }

        public static ETTask<string> VerifyHeroComment(this WordFilterComponent self, Player player, string text)
        {
            return ETTask.FromResult(SingleComponent<PlayerHelper>.Instance.VerifyHeroComment(text));
        }
    }
}
