/*
 * Handles message 1903 by passing the role and the request args, with the single ThemeComponent
 * instance, to ThemeComponentSystem.CMD_MARKET_EXCHANGE. That call does all the work and builds
 * the response.
 */
using ETModel;

namespace ETHotfix
{
	/// <summary>
    /// 集市界面兑换物品
    /// </summary>
    public class CMD_MARKET_EXCHANGE : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 1903;
        }

       public override ETTask<DData> ProcessCommand(Role role,DData args)
        {
            ThemeComponent themeComponent = SingleComponent<ThemeComponent>.Instance;
             return ThemeComponentSystem.CMD_MARKET_EXCHANGE(themeComponent,role,args);
        }
    }
    
}
