/*
 * Buys extra holy vault draws with diamonds. It requires the feature to be unlocked, a positive
 * count, and a total purchase of at most three; each draw costs 200 diamonds.
 */
namespace ETHotfix;

public class CMD_HOLYVAULT_BUYTIMES : RoleCommand
{
    public override ushort GetMsgID()
    {
        return 9303;
    }

    public override async ETTask<DData> ProcessCommand(Player player, DData args)
    {
        if (!player.IsUnlock((int)UnlockID.HolyVault))
        {
            return ResponseUtil.CommonError(ErrType.Unlock_Function);
        }

        var times = args.QueryInt("count");
        if (times <= 0)
        {
            return ResponseUtil.CommonError(ErrType.Data_Error);
        }

        // With BuyDrawTimes at 2, a count of 2 gives 4 > 3 and is refused.
        if (player.Role.HolyVaultInfo.BuyDrawTimes + times > 3)
        {
            return ResponseUtil.CommonError(ErrType.Daily_Boss_BuyLimit);
        }

        // For example, three draws cost 600 diamonds.
        var price = times * 200;
        if (!player.CheckDiamond(price))
        {
            return ResponseUtil.CommonError(ErrType.NotEnough_Diamond);
        }

        // Diamonds are spent first, then the bought count grows.
        player.UseDiamond(price, "圣物宝库");
        player.Role.HolyVaultInfo.BuyDrawTimes += times;
        return await ResponseUtil.SuccessTask();
    }
}
