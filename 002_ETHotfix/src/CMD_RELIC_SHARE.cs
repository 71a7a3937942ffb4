/*
 * Handles message 1775, which posts a relic id to the world chat channel as a share. It first
 * checks that the id exists in the relic config and that the role's chat time limit allows another
 * message.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_RELIC_SHARE : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 1775;
        }

        public override async ETModel.ETTask<DData> ProcessCommand(Role role, DData args)
        {
            int id = args.QueryInt("id");
            if (!RelicConfigCategory.Instance.Contains(id))
            {
                return ResponseUtil.CommonError();
            }
            string ret = ChatComponentSystem.CheckTimeLimit(ChatComponent.Instance, role);
            if (ret != null)
            {
                return ResponseUtil.CommonError(ret);
            }
            // Stamped before sending, so the next CheckTimeLimit counts from this share.
            role.LastChatTime = DateMgr.Game.Now;
            SendRelicInfo(role, id);
            return ResponseUtil.Success;
        }

        /// <summary>
        /// Does no checks of its own; the id becomes the chat Payload.
        /// </summary>
        internal static void SendRelicInfo(Role role, int id)
        {
            Chat chat = new Chat()
            {
                Channel = ChatChannel.World,
                Type = ChatType.ShareRelic,
                Payload = id
            };
            ChatComponentSystem.SendChat(ChatComponent.Instance, role, chat);
        }
    }
}
