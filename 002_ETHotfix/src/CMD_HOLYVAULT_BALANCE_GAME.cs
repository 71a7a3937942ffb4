/*
 * Settles a holy vault battle. It rejects results that improve no star, then either reuses the
 * stored battle on a jump or runs a battle query with the server's difficulty and level. On a win,
 * BalanceBattle keeps the best stars and pays the 3, 6 and 9 star tiers once each. At 9 stars it
 * advances to the next level, or to level 1 of the next difficulty.
 */
namespace ETHotfix;

using System;
using System.Linq;
using ETModel;

public class CMD_HOLYVAULT_BALANCE_GAME : RoleCommand
{
    public override ushort GetMsgID()
    {
        return 9301;
    }

    public override async ETTask<DData> ProcessCommand(Role role, DData args)
    {
        var battleType = BattleType.HolyVault;
        var player = role.Player;
        var tmpTeam = player.GetBattleTeam(battleType);

        var isJump = args.QueryBoolean("isJump");
        var star1 = args.QueryInt("p1");
        var star2 = args.QueryInt("p2");
        var star3 = args.QueryInt("p3");
        // The result must beat at least one stored star. For example, stored 1,0,0 rejects p1=1,
        // p2=0, p3=0 but accepts 1,1,0.
        if (player.Role.HolyVaultInfo.Star1 >= star1 && player.Role.HolyVaultInfo.Star2 >= star2 && player.Role.HolyVaultInfo.Star3 >= star3)
        {
            return ResponseUtil.CommonError(ErrType.Data_Error);
        }

        // A jump reuses the stored battle data. If there is none, or this is not a jump, the
        // battle is queried fresh.
        DData db = isJump ? player.GetBattleDb(battleType) : null;
        if (db == null)
        {
            // Difficulty and level come from the server's record, overwriting anything the client
            // sent.
            args.SetInt("diff", player.Role.HolyVaultInfo.Difficulty);
            args.SetInt("lv", player.Role.HolyVaultInfo.Level);
            db = await BattleHelper.QueryBattle(battleType, role.Player, args);
            if (!ErrType.IsSuccess(db))
            {
                return player.CommonError(battleType, db);
            }
        }

        await BalanceBattle(role, db.QueryBoolean("iswin"), star1, star2, star3, battleType);

        var response = new DData("bonus", role.ExportBonus());
        response.Set("isJump", isJump);
        // Team data and the battle version are added only when team checking is enabled.
        if (tmpTeam != null && Define.CheckTeam)
        {
            response.Set("team", tmpTeam);
            response.Set("sver", BattleMgr.FVersion);
        }
        return response;
    }

    public static async ETTask BalanceBattle(Role role, bool isWin, int star1, int star2, int star3, BattleType battleType)
    {
        // The battle is removed before the win check, so a loss also clears it.
        role.Player.RemoveBattle(battleType);
        if (!isWin)
        {
            return;
        }

        var maxLv = HolyVaultConfigCategory.Instance.GetMaxLevel(role.HolyVaultInfo.Difficulty);
        // Math.Max keeps each slot's best star, so a worse replay never lowers progress.
        role.HolyVaultInfo.Star1 = Math.Max(role.HolyVaultInfo.Star1, star1);
        role.HolyVaultInfo.Star2 = Math.Max(role.HolyVaultInfo.Star2, star2);
        role.HolyVaultInfo.Star3 = Math.Max(role.HolyVaultInfo.Star3, star3);

        // The config is read before any level change, so the tier bonuses belong to the level just
        // cleared.
        var config = HolyVaultConfigCategory.Instance.GetConfig(role.HolyVaultInfo.Difficulty, role.HolyVaultInfo.Level);
        // StarReward records the highest tier paid. With TotalStar 7 and StarReward 3, only the 6
        // tier pays, and StarReward becomes 6.
        if (role.HolyVaultInfo.TotalStar >= 3 && role.HolyVaultInfo.StarReward < 3)
        {
            role.GiveBonus(config.GetStar3Bonus(), "圣物宝库");
            role.HolyVaultInfo.StarReward = 3;
        }

        if (role.HolyVaultInfo.TotalStar >= 6 && role.HolyVaultInfo.StarReward < 6)
        {
            role.GiveBonus(config.GetStar6Bonus(), "圣物宝库");
            role.HolyVaultInfo.StarReward = 6;
        }

        if (role.HolyVaultInfo.TotalStar >= 9 && role.HolyVaultInfo.StarReward < 9)
        {
            role.GiveBonus(config.GetStar9Bonus(), "圣物宝库");
            role.HolyVaultInfo.StarReward = 9;
        }

        // Reaching 9 stars resets stars and StarReward. Below maxLv the level goes up by one; at
        // maxLv it returns to 1 and difficulty rises.
        if (role.HolyVaultInfo.TotalStar >= 9)
        {
            if (role.HolyVaultInfo.Level < maxLv)
            {
                role.HolyVaultInfo.Level += 1;
                role.HolyVaultInfo.StarReward = 0;
                role.HolyVaultInfo.Star1 = 0;
                role.HolyVaultInfo.Star2 = 0;
                role.HolyVaultInfo.Star3 = 0;
            }
            else
            {
                role.HolyVaultInfo.Level = 1;
                role.HolyVaultInfo.Difficulty += 1;
                role.HolyVaultInfo.StarReward = 0;
                role.HolyVaultInfo.Star1 = 0;
                role.HolyVaultInfo.Star2 = 0;
                role.HolyVaultInfo.Star3 = 0;
            }
            role.AddChargeBuff2Times(ChargeBuff2Type.HolyVault1);
        }
    }
}
