/*
 * Handles message 2202 by forwarding the player's Role and the args to
 * MailComponentSystem.CMD_MAIL_REFRESH, together with the shared MailComponent instance, and
 * returns its task.
 */
using ETModel;
namespace ETHotfix
{
    // 刷新一次Mail
    public class CMD_MAIL_REFRESH : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 2202;
        }
        public override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            MailComponent mailComponent = SingleEntity<MailComponent>.Instance;
            return MailComponentSystem.CMD_MAIL_REFRESH(mailComponent, player.Role, args);
        }
    }
}
