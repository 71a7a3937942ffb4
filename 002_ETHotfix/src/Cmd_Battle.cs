/*
 * Battle command handlers: a plain acknowledgement, abandoning a battle, and claiming a one-time
 * reward keyed by a record flag. Abandon removes the player's battle of the given type and clears
 * that type's hook battle if one exists. It then applies type-specific bookkeeping: a battle-level
 * cache update, a daily count, or an analytics log. The first-charge handler is nested inside the
 * abandon class.
 */
using System;
using ETModel;

namespace ETHotfix {
    /// <summary>
    /// Answers success without reading args or changing state.
    /// </summary>
    public class CMD_BATTLE:RoleCommand {
        public override ushort GetMsgID() {
            return 5010;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            return await ResponseUtil.SuccessTask ();
        }
    }

    public class CMD_BATTLE_ABANDON:RoleCommand {
        public override ushort GetMsgID() {
            return 5008;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            BattleType type = args.Query<BattleType> ("type");
            Role role = player.Role;
            player.RemoveBattle (type);
            // Hook battles are looked up by the numeric BattleType, and a missing entry is skipped
            // by the null-conditional call.
            var hk = player.HookBattles.Get ((int) type);
            hk?.Clear ();
            // data carries an isAbandon flag into the daily boss and Kuroshio logs.
            DData data = new DData ("isAbandon", true);
            switch (type) {
                case BattleType.Normal:
                    role.UpdateBattleLevelCache (30, false);
                    break;
                case BattleType.Tower:
                    role.UpdateBattleLevelCache (10, false);
                    break;
                case BattleType.Tohno:
                    // Abandoning counts as a used Tohno attempt for the day.
                    player.Daily.TohnoBattleCount += 1;
                    break;
                case BattleType.DailyBoss:
                    DA.LogDailyBoss( role, 500, data );
                    break;
                case BattleType.Kuroshio:
                    int code = 33;
                    DA.LogKuroshio(role, null, code, 500, role.SerProfile.KuroshioBossID, data);
                    break;
                case BattleType.KuroshioJoy:
                    int code2 = 32;
                    DA.LogKuroshio(role, null, code2, 500, role.SerProfile.KuroshioBossID, data);
                    break;
                case BattleType.LodeBoss:
                    // The boss config is chosen by the stored level and an index that is 0 when
                    // LodeBossType is 1 and 1 otherwise.
                    LodeBossConfig config = LodeBossConfigCategory.Instance.GetConfig(player.Profile.LodeBossLevel, player.Profile.LodeBossType == 1 ? 0 : 1);
                    DA.LogMineBoss(player.Role, 2, config.Id, config.Level, false);
                    role.UpdateBattleLevelCache (20, false);
                    break;
            }

            return await ResponseUtil.SuccessTask ();
        }

        public class CMD_BATTLE_FIRST_CHARGE:RoleCommand {
            public override ushort GetMsgID() {
                return 5012;
            }

            public override async ETTask<DData> ProcessCommand(Player player, DData args)
            {
                //检查首充演习
                int flag = args.QueryInt ("key");
                // Only keys 26, 28 and 29 can pay out. Any other key, or a key already recorded,
                // falls through to plain success.
                switch (flag) {
                    case 26:
                    case 28:
                    case 29: {
                        if (!player.HasRecord (flag)) {
                            //领取首充演习奖励
                            player.SetRecord (flag, true);
                            DData result = new DData ();
                            int[] rewards = CommonConfig.FirstChargeRewards;
                            // FirstChargeRewards is read as item id and amount pairs. Example:
                            // {10, 5, 20, 1} grants 5 of item 10 and 1 of item 20.
                            for (int i = 0; i < rewards.Length; i += 2) {
                                player.GiveBonus (rewards [i], rewards [i + 1], "首充演习");
                            }

                            var defaultResult = player.Role.ExportBonus ();
                            result.Set ("bonus", defaultResult);
                            return result;
                        }

                        break;
                    }
                }

                return await ResponseUtil.SuccessTask ();
            }
        }
    }
}
