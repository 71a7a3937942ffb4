/*
 * Runs when a role enters the world: it loads that role's mailbox through the shared
 * MailComponent, then calls SendMailDeleted for the role.
 */
using ETModel;

namespace ETHotfix
{
	[AsyncEvent]
	public class EnterWorld_MailBox : AAsyncEvent<AsyncEvent.EnterWorld>
	{
	    protected override async ETTask Run(AsyncEvent.EnterWorld arg)
	    {
	        await MailComponentSystem.LoadMailBoxAsync(SingleEntity<MailComponent>.Instance, arg.Role);
	        RoleExtension.SendMailDeleted(arg.Role);
	    }
	}
}
