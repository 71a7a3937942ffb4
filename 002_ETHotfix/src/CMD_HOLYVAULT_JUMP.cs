/*
 * Validates a skip-battle request for the holy vault. It checks the unlock and that the claimed
 * stars improve on the stored ones, injects the server's difficulty and level, and requires the
 * client's seed to match the one stored at battle start. Then it lets BattleHelper run the jump.
 */
namespace ETHotfix;

public class CMD_HOLYVAULT_JUMP : RoleCommand
{
    public override ushort GetMsgID()
    {
        return 9306;
    }

    public override async ETTask<DData> ProcessCommand(Player player, DData args)
    {
        var curStar1 = args.QueryInt("p1");
        var curStar2 = args.QueryInt("p2");
        var curStar3 = args.QueryInt("p3");

        if (!player.IsUnlock((int)UnlockID.HolyVault))
        {
            return ResponseUtil.CommonError(ErrType.Unlock_Function);
        }
        if (player.Role.HolyVaultInfo.Star1 >= curStar1 && player.Role.HolyVaultInfo.Star2 >= curStar2 && player.Role.HolyVaultInfo.Star3 >= curStar3)
        {
            return ResponseUtil.CommonError(ErrType.Data_Error);
        }

        var seed = args.QueryLong("seed");
        args.SetInt("diff", player.Role.HolyVaultInfo.Difficulty);
        args.SetInt("lv", player.Role.HolyVaultInfo.Level);
        var response = new DData();
        var battleType = BattleType.HolyVault;
        
        // The stored seed is the one issued when the battle started, so a jump needs a battle
        // started first.
        var seedLocal = player.GetBattleSeed(battleType);
        if (seed != seedLocal)
        {
            return ResponseUtil.CommonError(ErrType.Battle_NotMatch);
        }

        var result = await BattleHelper.StartJumpBattle(battleType, player, args, response);
        // A non-null result from StartJumpBattle is returned instead; otherwise the response it
        // filled is sent.
        return result ?? response;
    }
}
