/*
 * Handles message 1902 by passing the role and the request args, with the single ThemeComponent
 * instance, to ThemeComponentSystem.CMD_MARKET_CHANGETOKEN. All logic and the response come from
 * that call.
 */
using ETModel;

namespace ETHotfix
{
	/// <summary>
    /// 集市界面兑换代布得票
    /// </summary>
    public class CMD_MARKET_CHANGETOKEN : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 1902;
        }

       public override ETTask<DData> ProcessCommand(Role role,DData args)
        {
            ThemeComponent themeComponent = SingleComponent<ThemeComponent>.Instance;
             return ThemeComponentSystem.CMD_MARKET_CHANGETOKEN(themeComponent,role,args);
        }
    }
    
}
