using ETModel;

namespace ETHotfix
{
    public static partial class HA
    {
        /// <summary>
        /// Starts the hive front end's APIs over the component, as its load does: no file shows
        /// chat APIs of the hive platform beyond the component HA keeps.
        /// </summary>
        public static void InitializeChatApis(HiveDataComponent self)
        {
            Load(self);
        }
    }
}
