using ETModel;

namespace ETHotfix
{
    public static partial class MailComponentSystem
    {
        /// <summary>
        /// Posts a mail held as a Mail to one role, as Post of a Mail.Personal does.
        /// </summary>
        public static void Post(this Mail self, string guid)
        {
            Api.Player.SendMail(guid, self.Export());
        }
    }
}
