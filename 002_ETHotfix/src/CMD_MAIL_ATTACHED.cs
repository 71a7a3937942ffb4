/*
 * Handles message 2205 by passing the player's Role and the request args to
 * MailComponentSystem.CMD_MAIL_ATTACHED, together with the shared MailComponent instance, and
 * returns its task.
 */
using ETModel;
namespace ETHotfix
{
    // 邮件领取
    public class CMD_MAIL_ATTACHED : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 2205;
        }
        public override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            MailComponent mailComponent = SingleEntity<MailComponent>.Instance;
            return MailComponentSystem.CMD_MAIL_ATTACHED(mailComponent, player.Role, args);
        }
    }
}
