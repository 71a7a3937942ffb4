using ETModel;

namespace ETHotfix
{
    public static partial class LegionExtension
    {
        /// <summary>
        /// Sends a zone message to the server that keeps the legion itself (a replica's master), as
        /// ChatParty forwards chat for a legion of another app.
        /// </summary>
        public static void PostMaster(this Legion self, ushort msgId, DData data)
        {
            Api.Legion.PostZoneDist(self.Guid, msgId, data);
        }
    }
}
