/*
 * Gate handler for client logout. It finds the player bound to the session through its PlayerProxy
 * and dispatches work on that player's ActorId, passing 10000 as the last argument.
 */
using ETModel;

namespace ETHotfix
{
    [MessageHandler(AppType.Gate)]
	public class C2G_LogoutHandler : AMHandler<C2G_Logout>
	{
		protected override async ETTask Run(Session session, C2G_Logout message)
        {
            Player player = session.GetComponent<PlayerProxy>()?.Player;
            if (player == null)
            {
                return;
            }

            PlayerComponent playerComponent = SingleComponent<PlayerComponent>.Instance;
            await playerComponent.Dispatch(player.ActorId, async () => 
            {
                PlayerSession playerSession = player.Session;
                // The check runs inside the dispatched work because the player may be on a newer
                // session by then. A stale logout must not close that newer session.
                if (playerSession?.Session == session)
                {
                    await playerSession.Close(ErrorCode.ERR_LoginOutRemoveSession);
                }
            }, nameof(C2G_LogoutHandler), 10000);
		}
	}
}
