/*
 * Handles the daily boss feature: starting a battle, balancing its result, buying extra attempts,
 * sweeping once or many times, and claiming server-wide damage rewards. The start, buy, sweep and
 * sweep-all handlers require unlock 30 and a GetLeftTime above 1800. The start, sweep and
 * sweep-all handlers also compare BattleUse with GetDailyBossMaxCount. Starting a battle stamps
 * DailyBossID and DailyBossTime into the role's SerProfile and registers the battle with
 * AddBattle. CMD_DAILYBOSS_BALANCE_GAME then requires both stamps unchanged, and BalanceBattle
 * clears them. All damage and step results end in DailyBossComponent.TryAddDamageAsync.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    #region 每日Boss

    /// <summary>
    /// Opens one daily boss fight and returns its seed. CMD_DAILYBOSS_BALANCE_GAME later checks the
    /// profile stamps written here.
    /// </summary>
    public class CMD_DAILYBOSS_START_BATTLE : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 6141;
        }
        public async override ETTask<DData> ProcessCommand(Player player, DData args)
        {
            if (!player.IsUnlock(30))
            {
                return ResponseUtil.CommonError("Unlock_Function");
            }

            var bossInfo = player.DailyBossInfo;
            if (!bossInfo.IsOpen())
            {
                return ResponseUtil.CommonError("Daily_Boss_NoOpen");
            }

            // Any GetLeftTime of 1800 or less, including zero or negative, is refused as finished,
            // even though IsOpen passed.
            if (bossInfo.GetLeftTime() <= 1800) // 最后30分钟挑战都返回活动到期
            {
                return ResponseUtil.CommonError("Daily_Boss_Finish");
            }

            var today = bossInfo.BattleUse;
            var max = player.GetDailyBossMaxCount();
            // Example: with max 3 and BattleUse 3 the start is refused. This handler never
            // increases BattleUse.
            if (today >= max)
            {
                return ResponseUtil.CommonError("Daily_Boss_Challenged");
            }

            #region 战斗统计

            // The start event is logged before any state is written, so a start that later fails
            // in the jump path is still recorded.
            DA.LogDailyBoss(player.Role, (int)DailyBossStatus.EVT_START);

            #endregion

            var seed = IdGenerater.GenerateId();

            var response = new DData("seed", seed);

            // These two stamps tie the pending battle to the current boss and round start. The
            // balance handler rejects a result when either one no longer matches.
            player.Role.SerProfile.DailyBossID = DailyBossConfig.GetDailyBossId();
            player.Role.SerProfile.DailyBossTime = bossInfo.StartTime;

            var type = BattleType.DailyBoss;
            player.AddBattle(type, seed, TeamType.Yellow);

            // 检查跳过战斗
            if (args.QueryBoolean("isJump",false))
            {
                // StartJumpBattle receives the response to fill in. A non-null return is an error
                // reply that replaces it, and the stamps and registered battle written above stay
                // as they are.
                var err = await BattleHelper.StartJumpBattle(type, player, args, response);
                
                if (err != null)
                {
                    return err;
                }
            }
            return response;
        }
    }



    public class CMD_DAILYBOSS_BALANCE_GAME : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 6149;
        }

        public async override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            var type = BattleType.DailyBoss;
            var player = role.Player;
            var bossId = args.QueryInt("BossId", 0);
            // A result is accepted only while the stamp from the start handler still matches.
            // After BalanceBattle zeroes it, a repeat with the same nonzero BossId fails here.
            if (bossId != role.SerProfile.DailyBossID)
            {
                return player.CommonError(type, "Daily_Boss_Finish");
            }

            // Rejects a result from a battle begun in an earlier round, even when the boss ID is
            // the same.
            if (role.SerProfile.DailyBossTime != role.DailyBossInfo.StartTime)
            {
                return player.CommonError(type, "Daily_Boss_Finish");
            }

            // The team is fetched before BalanceBattle runs RemoveBattle for the same type, so it
            // is captured while the battle is still registered.
            var playerTeam = player.GetBattleTeam(type);
            var isJump = args.QueryBoolean("isJump",false);

            // A jumped fight reuses its stored battle data. A normal fight, or a jump with nothing
            // stored, falls back to QueryBattle, and a failure there is wrapped by
            // player.CommonError.
            var db = isJump ? player.GetBattleDb(type) : null;
            if (db == null)
            {
                db = await BattleHelper.QueryBattle(type,player,args);
                if (!ErrType.IsSuccess(db))
                {
                    return player.CommonError(type, db);
                }
            }

            // Missing fields default to 0, so a result without them still balances with zero step
            // and zero damage.
            int step = db.QueryInt("checkStep", 0);
            long damage = db.QueryLong("checkDamage", 0);

            await BalanceBattle(role, step, damage, type);

            var response = new DData("bonus", role.ExportBonus());
            // The team and the server battle version are echoed only when CheckTeam is on and a
            // team was found.
            if (playerTeam != null && Define.CheckTeam)
            {
                response.Set("team",playerTeam);
                response.Set("sver",BattleMgr.FVersion);
            }
            return response;
        }

        /// <summary>
        /// 一场战斗结算
        /// </summary>
        public static async ETTask BalanceBattle(Role role, int step,long damage,BattleType battleType)
        {
            // Shared by the balance and sweep-all handlers. The battle is removed and both stamps
            // are zeroed before the damage is added, so a second balance with the old nonzero
            // BossId fails even while the awaited call is still running.
            role.Player.RemoveBattle(battleType);

            role.SerProfile.DailyBossID = 0;
            role.SerProfile.DailyBossTime = 0;
            await SingleComponent<DailyBossComponent>.Instance.TryAddDamageAsync(role, step, damage);
        }
    }

    public class CMD_DAILYBOSS_BUYTIMES : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 6142;
        }

        public async override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            if (VER.Disable) return ResponseUtil.CommonError("Data_Error");
            
            if (!role.IsUnlock(30))
            {
                return ResponseUtil.CommonError("Unlock_Function");
            }

            var count = args.QueryInt("count", 0);
            // Zero or negative counts are refused, which also keeps the cost below positive.
            if (count <= 0)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            var bossInfo = role.DailyBossInfo;
            if (bossInfo.GetLeftTime() <= 1800) // 最后30分钟挑战都返回活动到期
            {
                return ResponseUtil.CommonError("Daily_Boss_Finish");
            }

            // Example: with a limit of 5 and 3 already bought, a request for 3 totals 6 and is
            // refused.
            if (bossInfo.BattleBuy + count > role.GetDailyBossBuyCount())
            {
                return ResponseUtil.CommonError("Daily_Boss_BuyLimit");
            }

            // Each attempt costs 50 diamonds, so a count of 2 costs 100. The balance is checked
            // first, so UseDiamond is reached only when the cost can be paid.
            var cost = count * 50;
            if (!role.CheckDiamond(cost))
            {
                return ResponseUtil.CommonError("NotEnough_Diamond");
            }

            role.UseDiamond(cost, "每日Boss");
            // BattleBuy is raised only after the diamonds have been spent.
            role.DailyBossInfo.BattleBuy += count;

            var response = await ResponseUtil.SuccessTask();
            return response;
        }
    }

    public class CMD_DAILYBOSS_SWEEP : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 6143;
        }

        public async override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            if (!role.IsUnlock(30))
            {
                return ResponseUtil.CommonError("Unlock_Function");
            }

            // A sweep replays the stored BossStep and BossDamage, so a role without a positive
            // BossStep is refused.
            var step = role.DailyBossInfo.BossStep;
            if (step <= 0)
            {
                return ResponseUtil.CommonError("Daily_Boss_CantSweep");
            }

            var bossInfo = role.DailyBossInfo;
            if (bossInfo.GetLeftTime() <= 1800)
            {
                return ResponseUtil.CommonError("Daily_Boss_Finish");
            }

            var today = bossInfo.BattleUse;
            var max = role.GetDailyBossMaxCount();
            if (today >= max)
            {
                return ResponseUtil.CommonError("Daily_Boss_Challenged");
            }

            await BalanceSweep(role, step);

            return await ResponseUtil.SuccessTask();
        }

        public static async ETTask BalanceSweep(Role role,int step)
        {
            // Sweeping skips battle registration and profile stamps. It feeds the stored
            // BossDamage and the given step to TryAddDamageAsync, together with the extra true
            // argument that the battle path leaves out.
            await SingleComponent<DailyBossComponent>.Instance.TryAddDamageAsync(role, step, role.DailyBossInfo.BossDamage, true);
        }
    }

    public class CMD_DAILYBOSS_SWEEP_ALL : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 6144;
        }

        public async override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            if (!role.IsUnlock(30))
            {
                return ResponseUtil.CommonError("Unlock_Function");
            }

            var bossInfo = role.DailyBossInfo;
            if (!bossInfo.IsOpen())
            {
                return ResponseUtil.CommonError("Daily_Boss_NoOpen");
            }

            if (bossInfo.GetLeftTime() <= 1800)
            {
                return ResponseUtil.CommonError("Daily_Boss_Finish");
            }

            var today = bossInfo.BattleUse;
            var max = role.GetDailyBossMaxCount();
            if (today >= max)
            {
                return ResponseUtil.CommonError("Daily_Boss_Challenged");
            }

            // n may use at most the remaining attempts. Example: max 4 and BattleUse 1 allow n up
            // to 3. A zero or negative n skips the loop and returns only what ExportBonus already
            // holds.
            var count = args.QueryInt("n", 0);
            if (count > max - today)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            // BossStep is read again on every pass, so if balancing a fought battle records a
            // step, later passes sweep instead of fighting.
            for (var i = 0; i < count; ++i)
            {
                
                // 没有通关过 开始战斗
                if (bossInfo.BossStep <= 0)
                {
                    // With no positive BossStep, each pass opens a battle exactly as the start
                    // handler does, then always takes the jump path whatever the client's isJump
                    // flag says.
                    DA.LogDailyBoss(role, (int)DailyBossStatus.EVT_START);
                    var seed = IdGenerater.GenerateId();
                    var response = new DData("seed", seed);
                    role.SerProfile.DailyBossID = DailyBossConfig.GetDailyBossId();
                    role.SerProfile.DailyBossTime = bossInfo.StartTime;

                    var type = BattleType.DailyBoss;
                    role.Player.AddBattle(type, seed, TeamType.Yellow);

                    // 检查跳过战斗
                    var response2 = await BattleHelper.StartJumpBattle(type, role.Player, args, response);
                    // An error on any pass returns at once. Balances from earlier passes have
                    // already been applied, and their bonus is not exported in this reply.
                    if (response2 != null)
                    {
                        return response2;
                    }
                    // The battle data stored by the jump is read back and balanced through the
                    // same BalanceBattle that message 6149 uses.
                    var db = role.Player.GetBattleDb(type);
                    int step = db.QueryInt("checkStep", 0);
                    long damage = db.QueryLong("checkDamage", 0);
                    await CMD_DAILYBOSS_BALANCE_GAME.BalanceBattle(role, step, damage,type);
                }
                else
                {
                    await CMD_DAILYBOSS_SWEEP.BalanceSweep(role, bossInfo.BossStep);
                }
                
            }

            // 扫荡统一回收
            return new DData("bonus", role.ExportBonus());
        }
    }

    public class CMD_DAILYBOSS_RECEIVE : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 6150;
        }

        public async override ETTask<DData> ProcessCommand(Role role, DData args)
        {
            if (!role.IsUnlock(30))
            {
                return ResponseUtil.CommonError("Unlock_Function");
            }

            // The zone's current target and its accumulated daily boss damage decide how many
            // server-wide reward tiers are reached.
            var serverCurrentTargetId = ((World)GameWorld.I).Zone.DailyBossTargetId;
            var targetConfig = DailyBossTargetConfigCategory.Instance.Get(serverCurrentTargetId);
            int serverCurrentId = targetConfig.GetBonusIndex(((World)GameWorld.I).Zone.DailyBossDamage);
            // A negative index from GetBonusIndex is refused with a common error.
            if (serverCurrentId < 0)
            {
                return ResponseUtil.CommonError("");
            }

            // Turns the index into a count. Example: index 2 becomes serverCurrentId 3.
            serverCurrentId += 1;
            
            var dailyBossId = DailyBossConfig.GetDailyBossId();
            var rewardConfig = DailyBossTargetRewardConfigCategory.Instance.GetConfig(dailyBossId, serverCurrentTargetId);
            if (rewardConfig == null)
            {
                Log.Error($"[魔物入侵]配置了错误的全服奖励: {dailyBossId} | {serverCurrentTargetId}");
                return ResponseUtil.CommonError("Data_Error");
            }

            var playerClaimedId = role.DailyBossInfo.ServerRewardId;
            // Example: with 1 claimed and a current value of 3, tiers 1 and 2 are granted in one
            // bonus list. ServerRewardId is set to 3 before GiveBonus. A role already at 3 or more
            // gets nothing but still receives a success reply.
            if (playerClaimedId < serverCurrentId)
            {
                role.DailyBossInfo.ServerRewardId = serverCurrentId;
                var bonus = new List<BonusInfo>();
                for (var i = playerClaimedId; i < serverCurrentId; ++i)
                {
                    var temp = rewardConfig.GetBonus(i);
                    // Tiers with no configured bonus are skipped without stopping the loop.
                    if (temp != null)
                    {
                        bonus.AddRange(temp);
                    }
                }

                role.GiveBonus(bonus, "每日Boss");
            }
            
            var response = await ResponseUtil.SuccessTask();
            return response;
        }
    }

    #endregion
}
