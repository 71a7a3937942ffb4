/*
 * Three thin shop commands (buy, refresh, auto-buy) each pass the role and the raw request to the
 * matching ShopComponentSystem method on the shared ShopComponent. Each returns that method's
 * response unchanged.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_SHOP_BUYITEM : RoleCommand
    {
        public override ushort GetMsgID() => 4301;

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            ShopComponent shopComponent = SingleComponent<ShopComponent>.Instance;
            // Validation and shop state changes happen inside ShopComponentSystem; this handler
            // adds no checks of its own.
            return ShopComponentSystem.SHOP_BUYITEM(shopComponent, player.Role, args);
        }
    }
    
    public class CMD_SHOP_REFRESH : RoleCommand
    {
        public override ushort GetMsgID() => 4302;

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            ShopComponent shopComponent = SingleComponent<ShopComponent>.Instance;
            // Refresh follows the same forwarding pattern with no extra checks.
            return ShopComponentSystem.SHOP_REFRESH(shopComponent, player.Role, args);
        }
    }
    
    public class SHOP_BUYITEM_AUTO : RoleCommand
    {
        public override ushort GetMsgID() => 4303;

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            ShopComponent shopComponent = SingleComponent<ShopComponent>.Instance;
            // Auto-buy follows the same forwarding pattern with no extra checks.
            return ShopComponentSystem.SHOP_BUYITEM_AUTO(shopComponent,player.Role, args);
        }
    }
}
