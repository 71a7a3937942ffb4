/*
 * Opens a holy vault battle. It checks the unlock, that the client is on the server's current
 * difficulty and level, and that the target stars would improve a slot. Then it registers a new
 * seed for the battle.
 */
namespace ETHotfix;

public class CMD_HOLYVAULT_START_BATTLE : RoleCommand
{
    public override ushort GetMsgID()
    {
        return 9300;
    }

    public override async ETTask<DData> ProcessCommand(Player player, DData args)
    {
        var curStar1 = args.QueryInt("p1");
        var curStar2 = args.QueryInt("p2");
        var curStar3 = args.QueryInt("p3");
        var diff = args.QueryInt("diff");
        var lv = args.QueryInt("lv");

        if (!player.IsUnlock((int)UnlockID.HolyVault))
        {
            return ResponseUtil.CommonError(ErrType.Unlock_Function);
        }
        if (player.Role.HolyVaultInfo.Difficulty != diff || player.Role.HolyVaultInfo.Level != lv)
        {
            return ResponseUtil.CommonError(ErrType.Data_Error);
        }
        // If every stored star already meets the requested one, there is nothing to gain, and the
        // start is refused.
        if (player.Role.HolyVaultInfo.Star1 >= curStar1 && player.Role.HolyVaultInfo.Star2 >= curStar2 && player.Role.HolyVaultInfo.Star3 >= curStar3)
        {
            return ResponseUtil.CommonError(ErrType.Data_Error);
        }

        // The seed is stored through AddBattle and returned to the client; later jump requests
        // must present it.
        var seed = IdGenerater.GenerateId();
        var response = new DData("seed", seed);

        var battleType = BattleType.HolyVault;
        player.AddBattle(battleType, seed, TeamType.HolyVault);
        return response;
    }
}
