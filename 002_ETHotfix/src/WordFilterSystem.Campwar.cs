using ETModel;

namespace ETHotfix
{
    public static partial class WordFilterSystem
    {
        /// <summary>
        /// The filter service's check of a chat or notice text (null: accepted). No filter service is
        /// reached from this server, so it accepts; the callers' own word-list checks still apply.
        /// </summary>
        public static ETTask<string> CheckMessage(this WordFilterComponent self, Player player, string message)
        {
            return ETTask.FromResult<string>(null);
        }
    }
}
