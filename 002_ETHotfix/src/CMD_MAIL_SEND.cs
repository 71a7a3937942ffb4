/*
 * Handles message 2201 by forwarding the player's Role and the args to
 * MailComponentSystem.CMD_MAIL_SEND, together with the shared MailComponent instance, and returns
 * its task.
 */
using ETModel;
namespace ETHotfix
{
    // 发送邮件
    public class CMD_MAIL_SEND : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 2201;
        }
        public override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            MailComponent mailComponent = SingleEntity<MailComponent>.Instance;
            return MailComponentSystem.CMD_MAIL_SEND(mailComponent, player.Role, args);
        }
    }
}
