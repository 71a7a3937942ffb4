/*
 * Camp war faction chat. Only assigned players can speak, each faction's history lives in a box
 * named by the faction id, and delivery goes through the camp war play service. Box names are
 * decimal faction ids, so GetBoxName and TryGetFactionId must stay inverse.
 * ChatComponentSystem.Update parses that name to broadcast only to the faction's players.
 */
using ETModel;

namespace ETHotfix
{
    public class ChatCampWar : AChat
    {
        public override int Channel => ChatChannel.CampWar;

        public override async ETTask<string> Check(Role role, Chat chat)
        {
            // The assignment check runs before the base rate limit, so an unassigned player gets
            // this error first.
            if (!role.CampWarInfo.IsAssigned())
            {
                return "CampWar_NotAssigned";
            }
            var errMsg = await base.Check(role, chat);
            if (errMsg is not null)
            {
                return errMsg;
            }
            return null;
        }

        public override void Send(Chat chat, string target)
        {
            SingleComponent<ChatComponent>.Instance.SendToBox(this.Channel, target, chat);
        }

        protected override void DoSend(Role role, Chat chat)
        {
            var handler = SingleComponent<PlayServiceComponent>.Instance.GetHandler<CampWarServiceProxy>(PlayServiceType.CAMPWAR);
            // When no camp war service handler is registered, the chat is dropped without an
            // error.
            handler?.PostFactionChat(role.CampWarInfo.FactionId, chat);
        }

        protected override void OnBuild(Role role, Chat chat)
        {
            // TargetGuid carries the faction box name; faction 7 gives "7".
            chat.TargetGuid = GetBoxName(role.CampWarInfo.FactionId);
        }

        public override void Sync(Role role)
        {
            if (role.CampWarInfo.IsAssigned())
            {
                SingleComponent<ChatComponent>.Instance.Sync(role, GetBoxName(role.CampWarInfo.FactionId));
            }
        }

        public static string GetBoxName(int factionId)
        {
            return factionId.ToString();
        }

        public static bool TryGetFactionId(string boxName, out int factionId)
        {
            // Rejects names that are not numbers and ids of zero or below, so a box named "0" is
            // never broadcast.
            return int.TryParse(boxName, out factionId) && factionId > 0;
        }

        /// <summary>
        /// Used as the broadcast filter, with the parsed faction id as its argument.
        /// </summary>
        public static bool MatchFaction(Player player, int factionId)
        {
            return player.Role.CampWarInfo.FactionId == factionId;
        }
    }
}
