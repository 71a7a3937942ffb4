/*
 * Handles message 1901 by passing the role and the request args, with the single ThemeComponent
 * instance, to ThemeComponentSystem.CMD_MARKET_DRAW. That call does all the work and builds the
 * response.
 */
using ETModel;

namespace ETHotfix
{
	/// <summary>
    /// 集市界面抽卡
    /// </summary>
    public class CMD_MARKET_DRAW : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 1901;
        }

       public override ETTask<DData> ProcessCommand(Role role,DData args)
        {
            ThemeComponent themeComponent = SingleComponent<ThemeComponent>.Instance;
             return ThemeComponentSystem.CMD_MARKET_DRAW(themeComponent,role,args);
        }
    }
    
}
