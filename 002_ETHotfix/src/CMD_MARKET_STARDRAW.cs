/*
 * Handles message 1904 by passing the role and the request args, with the single ThemeComponent
 * instance, to ThemeComponentSystem.CMD_MARKET_STARDRAW. That call does all the work and builds
 * the response.
 */
using ETModel;

namespace ETHotfix
{
	/// <summary>
    /// 星灵界面抽卡
    /// </summary>
    public class CMD_MARKET_STARDRAW : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 1904;
        }

       public override ETTask<DData> ProcessCommand(Role role,DData args)
        {
            ThemeComponent themeComponent = SingleComponent<ThemeComponent>.Instance;
             return ThemeComponentSystem.CMD_MARKET_STARDRAW(themeComponent,role,args);
        }
    }
    
}
