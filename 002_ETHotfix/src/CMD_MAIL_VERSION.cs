/*
 * Handles message 2207 by forwarding the player's Role and the args to
 * MailComponentSystem.CMD_MAIL_VERSION, together with the shared MailComponent instance, and
 * returns its task.
 */
using ETModel;
namespace ETHotfix
{
    // 二进制邮件版本
    public class CMD_MAIL_VERSION : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 2207;
        }
        public override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            MailComponent mailComponent = SingleEntity<MailComponent>.Instance;
            return MailComponentSystem.CMD_MAIL_VERSION(mailComponent, player.Role, args);
        }
    }
}
