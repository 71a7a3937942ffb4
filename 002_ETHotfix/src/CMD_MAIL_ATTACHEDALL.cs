/*
 * Handles message 2206 by handing the player's Role and the args to
 * MailComponentSystem.CMD_MAIL_ATTACHEDALL, together with the shared MailComponent instance, and
 * returns that task unchanged.
 */
using ETModel;
namespace ETHotfix
{
    // 邮件领取全部
    public class CMD_MAIL_ATTACHEDALL : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 2206;
        }
        public override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            MailComponent mailComponent = SingleEntity<MailComponent>.Instance;
            return MailComponentSystem.CMD_MAIL_ATTACHEDALL(mailComponent, player.Role, args);
        }
    }
}
