using ETModel;

namespace ETHotfix
{
    public static partial class HA
    {
        /// <summary>
        /// The daily rank snapshot, as the data acquisition platform files it (DA.LogRank: each
        /// rank's top members under yesterday's date).
        /// </summary>
        public static ETVoid LogRank(long now)
        {
            return DA.LogRank(now);
        }
    }
}
