/*
 * Handles message 2203 by forwarding the player's Role and the args to
 * MailComponentSystem.CMD_MAIL_DELETE, together with the shared MailComponent instance, and
 * returns its task.
 */
using ETModel;
namespace ETHotfix
{
    // 删除邮件
    public class CMD_MAIL_DELETE: RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 2203;
        }
        public override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            MailComponent mailComponent = SingleEntity<MailComponent>.Instance;
            return MailComponentSystem.CMD_MAIL_DELETE(mailComponent, player.Role, args);
        }
    }
}
