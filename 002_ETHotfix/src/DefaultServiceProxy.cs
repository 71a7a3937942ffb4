/*
 * Binds the shared game play service behavior to play service 1. Its Command attribute passes 9800
 * to the base attribute together with each message id.
 */
#nullable enable

using ETModel;

namespace ETHotfix
{
    // 默认服务代理类
    [PlayServiceProxy(AppType.Game, 1)]
    public class DefaultServiceProxy : GamePlayServiceProxy
    {
        protected class CommandAttribute : RoleCommandAttribute
        {
            public CommandAttribute(ushort msgId) : base(9800, msgId) { }
        }
    }
}
