/*
 * Performs one holy vault draw. The draw allowance is two plus bought draws. A pity counter forces
 * a guaranteed pick from the group after 20 normal draws. The draw records the result, pays the
 * item, logs big rewards and returns the index with the exported bonus.
 */
namespace ETHotfix;

public class CMD_HOLYVAULT_DRAW : RoleCommand
{
    public override ushort GetMsgID()
    {
        return 9302;
    }

    public override async ETTask<DData> ProcessCommand(Player player, DData args)
    {
        if (!player.IsUnlock((int)UnlockID.HolyVault))
        {
            return ResponseUtil.CommonError(ErrType.Unlock_Function);
        }

        // FreeDrawTimes counts every draw. With one bought draw, the limit is 3, and the draw is
        // refused once FreeDrawTimes reaches 3.
        if (player.Role.HolyVaultInfo.FreeDrawTimes >= 2 + player.Role.HolyVaultInfo.BuyDrawTimes)
        {
            return ResponseUtil.CommonError(ErrType.Data_Error);
        }

        var group = HolyVaultDrawConfigCategory.Instance.GetGroupConfig(player.Role.HolyVaultInfo.DrawLevel);

        //大奖保底
        var config = player.Role.HolyVaultInfo.DrawGuard >= 20 ? group.SelectGuard(RandomX.I) : group.Select(RandomX.I);
        // The counter rises on each normal draw. The draw after it reaches 20 uses SelectGuard and
        // resets it to 0.
        if (player.Role.HolyVaultInfo.DrawGuard >= 20)
        {
            player.Role.HolyVaultInfo.DrawGuard = 0;
        }
        else
        {
            player.Role.HolyVaultInfo.DrawGuard += 1;
        }

        player.Role.HolyVaultInfo.LastDrawId = config.Index;
        player.Role.HolyVaultInfo.FreeDrawTimes += 1;
        player.GiveBonus(config.ClassId, config.Amount, "圣物宝库");
        // Only draws the group marks as big rewards are sent to the server log.
        if (group.CheckBigReward(config.Id))
        {
            Api.LogRecord.SendServer("p21", config.Id, player.Name, config.ClassId, config.Amount);
        }
        return new DData("id", config.Index, "bonus", player.Role.ExportBonus());
    }
}
