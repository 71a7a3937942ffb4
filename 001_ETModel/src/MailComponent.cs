namespace ETModel
{
    /// <summary>
    /// 邮件: the roles' mailboxes (MB, one hash of mails a role in the user Redis, and the
    /// everyone-mails under "sysrole"); MailComponentSystem sends, reads and takes mails.
    /// </summary>
    public class MailComponent : SingleEntity<MailComponent>
    {
        public RedisMailBox MB;
    }
}
