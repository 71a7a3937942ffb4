/*
 * Handles message 2204 by forwarding the player's Role and the args to
 * MailComponentSystem.CMD_MAIL_READ, together with the shared MailComponent instance, and returns
 * its task.
 */
using ETModel;
namespace ETHotfix
{
    // 已读邮件
    public class CMD_MAIL_REDA : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 2204;
        }
        public override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            MailComponent mailComponent = SingleEntity<MailComponent>.Instance;
            return MailComponentSystem.CMD_MAIL_READ(mailComponent, player.Role, args);
        }
    }
}
