/*
 * Settles a finished trial tower battle in single (s true) or all mode. ProcessCommand checks the
 * client's level against the stored storey and config, copies the values saved when the battle
 * started into args, attaches the team and runs BattleHelper.QueryBattleAuto. Then it drops the
 * battle record and calls BalanceBattle. BalanceBattle moves wave and storey progress, updates the
 * rank boards, mails rank rewards on every fifth storey and pays the daily wave bonus in item
 * 1142.
 */
using ETModel;
using System.Collections.Generic;

namespace ETHotfix
{
    public class CMD_TRIAL_TOWER_BALANCE_GAME : RoleCommand
    {
        public override ushort GetMsgID() => 8501;

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            // s picks the mode: true means TrialTowerSingle, false means TrialTowerAll, for battle
            // type, team and config alike.
            bool isWin = args.QueryBoolean("isWin");
            int level = args.QueryInt("level");
            int wave = args.QueryInt("wave");
            bool s = args.QueryBoolean("s");

            int storey = player.TrialTowerInfo.GetStorey(s);
            // The level the client sends must equal the storey stored for that mode, or the result
            // is refused.
            if (storey != level)
                return ResponseUtil.CommonError("Battle_NotMatch");

            TrialTowerRewardConfig config = TrialTowerRewardConfigCategory.Instance.GetConfig(s, storey);
            if (config == null)
                return ResponseUtil.CommonError("Data_Error");

            BattleType type = s ? BattleType.TrialTowerSingle : BattleType.TrialTowerAll;
            DData inherit = player.GetBattleInherit(type);
            if (inherit == null)
                return ResponseUtil.CommonError("Data_Error");

            // The inherit data saved for this battle type is copied into args so the battle check
            // sees the waves, both team caches and Shape.
            args.Add("PvpEnmeyWave", inherit.QueryInt("PvpEnmeyWave"));
            args.Add("PvpMyMaxWave", inherit.QueryInt("PvpMyMaxWave"));
            args.Add("PvpMyWave", inherit.QueryInt("PvpMyWave"));
            args.Add("teamcache", inherit.QueryData("teamcache"));
            args.Add("eteamcache", inherit.QueryData("eteamcache"));
            args.Add("Shape", inherit.QueryInt("Shape"));

            switch (type)
            {
                case BattleType.TrialTowerSingle:
                    var team2 = player.GetBattleTeam(type);
                    // In single mode the team is rebuilt from the saved PvpMyWave and Shape. All
                    // mode uses the stored team as is.
                    team2 = team2.GetTrialTowerSingleTeamDb(args.QueryInt("PvpMyWave"), args.QueryInt("Shape"));
                    args.Set("team", team2);
                    break;
                case BattleType.TrialTowerAll:
                    var team3 = player.GetBattleTeam(type);
                    args.Set("team", team3);
                    break;
            }


            DData rstl = await BattleHelper.QueryBattleAuto(type, player, args);

            // A null result counts as success here: only a non-null, non-success result is
            // returned to the client.
            if (rstl != null && !ErrType.IsSuccess(rstl))
                return rstl;

            // The battle and its hook battles are cleared before settling, so a second settle
            // finds no inherit data and gets Data_Error.
            player.RemoveBattle(type);
            player.HookBattles.Get((int)type)?.Clear();

            return await CMD_TRIAL_TOWER_BALANCE_GAME.BalanceBattle(player, isWin, type, wave, level);

        }

        /// <summary>
        /// The title is localized once when the class loads. The content keys are localized per
        /// mail with the storey number.
        /// </summary>
        static string Mail_TrialTowerRankTitle = Mail.Localize("Mail_TrialTowerRankTitle");

        static string Mail_TrialTowerRankContent = "Mail_TrialTowerRankContent";
        static string Mail_TrialTowerRankContent1 = "Mail_TrialTowerRankContent1";


        /// <summary>
        /// Settles progress and rewards for a known result. It re-reads stored wave and storey, so
        /// it fails with Battle_NotMatch if level is no longer current.
        /// </summary>
        public static async ETTask<DData> BalanceBattle(Player player, bool isWin, BattleType type, int wave, int level)
        {
            bool isSingle = type == BattleType.TrialTowerSingle;

            int maxWave = player.TrialTowerInfo.GetWave(isSingle);
            int newStorey = player.TrialTowerInfo.GetStorey(isSingle);

            if (newStorey != level)
                return ResponseUtil.CommonError("Battle_NotMatch");

            // Rank board 25 holds single mode and 26 holds all mode. The same ids, plus the
            // storey, key the per-storey boards below.
            int rankId = isSingle ? 25 : 26;

            TrialTowerRewardConfig config = TrialTowerRewardConfigCategory.Instance.GetConfig(isSingle, newStorey);
            if (config == null)
                return ResponseUtil.CommonError("Data_Error");

            bool resetDaily = false;
            if (isWin)
            {
                // A win counts the current wave as cleared: a client wave of 3 becomes 4, so the
                // daily loop below pays indexes 0 to 3.
                wave++;

                TrialTowerRewardConfig next = TrialTowerRewardConfigCategory.Instance.GetConfig(isSingle, newStorey + 1);
                // No config for the next storey means this is the top storey. Progress is held
                // there at the full 12 waves, and the rank is written only if 12 was not yet
                // stored.
                if (next == null)
                {
                    if (maxWave < 12)
                    {
                        player.TrialTowerInfo.SetLevel(isSingle, newStorey, 12);
                        await Api.Rank.TryInsertAsync(rankId, player.Guid, isSingle ? (long)player.TrialTowerInfo.SingleLevel : (long)player.TrialTowerInfo.AllLevel);
                    }
                }
                else
                {
                    // The player moves to the next storey at wave 0. resetDaily clears the daily
                    // bits only after this call has paid out.
                    resetDaily = true;
                    player.TrialTowerInfo.SetLevel(isSingle, newStorey + 1, 0);
                    await Api.Rank.TryInsertAsync(rankId, player.Guid, isSingle ? (long)player.TrialTowerInfo.SingleLevel : (long)player.TrialTowerInfo.AllLevel);
                }
                player.Role.SetTaskMaxRecord(1103, level);


                // Every fifth storey opens a per-storey board. It is skipped when the stored wave
                // was already 12, so a replay at a finished top storey inserts nothing.
                if ((newStorey % 5 == 0) && maxWave != 12)
                {
                    // Each per-storey board takes 20 entries. With 13 entries, 7 is passed as the
                    // room left, and a full board skips the mail and the world mark.
                    int rankCount = await Api.Rank.CountAsync(rankId, newStorey);
                    if (rankCount < 20)
                    {
                        await Api.Rank.TryInsertAsync(rankId, newStorey, player.Guid, 20 - rankCount);

                        int index = await Api.Rank.QueryIndexAsync(rankId, newStorey, player.Guid);
                        // Positions up to 10 get a mail with the bonus list configured for that
                        // position. A missing config or list only logs a warning.
                        if (index <= 10)
                        {
                            TrialTowerRankRewardConfig rankConfig = TrialTowerRankRewardConfigCategory.Instance.GetConfig(isSingle, newStorey);
                            if (rankConfig != null)
                            {
                                List<BonusInfo> list = rankConfig.GetRankBonusInfoByKey(false, index);

                                if (list != null)
                                {
                                    Mail.Personal mail = Mail.Personal.Create(Mail_TrialTowerRankTitle, Mail.Localize(isSingle ? Mail_TrialTowerRankContent : Mail_TrialTowerRankContent1, newStorey));
                                    mail.SetAttach(list, "试炼塔前十");
                                    mail.SetSendTime(DateMgr.Game.Now);
                                    mail.Post(player.Guid);
                                }
                                else Log.Warning($"TrialTowerRankRewardConfig配置为空，检查是否配置或者重写: {isSingle}:{newStorey}:{index}");
                            }
                            else Log.Warning($"TrialTowerRankRewardConfig配置为空，检查是否配置或者重写: {isSingle}:{newStorey}:{index}");
                        }

                        // The entry at position 10 marks this storey as reached server-wide.
                        // CMD_TRIAL_TOWER_RANK_REWARD_ALL checks that mark before paying.
                        if (index == 10)
                            GameWorldSystem.SetTrialRankMaxStorey(GameWorld.I.Game, newStorey, isSingle);
                    }
                }
            }
            else
            {
                // On a loss, progress and rank change only if the wave beats the stored best for
                // this storey.
                if (wave > maxWave)
                {
                    player.TrialTowerInfo.SetLevel(isSingle, newStorey, wave);
                    await Api.Rank.TryInsertAsync(rankId, player.Guid, isSingle ? (long)player.TrialTowerInfo.SingleLevel : (long)player.TrialTowerInfo.AllLevel);
                }
            }

            int bonus = 0;
            // Each wave index below wave pays DaliyRewardNum[i] once until its daily bit is
            // cleared. With wave 4 and bits 0 and 1 already set, indexes 2 and 3 are paid. wave
            // must stay within the length of DaliyRewardNum.
            for (int i = 0; i < wave; i++)
            {
                if (!player.TrialTowerInfo.CheckDailyBit(isSingle, i))
                {
                    bonus += config.DaliyRewardNum[i];
                    player.TrialTowerInfo.SetDailyBit(isSingle, i);
                }
            }

            if (resetDaily)
            {
                player.TrialTowerInfo.ResetDailyData(isSingle);
            }

            player.HookBattles.Get((int)type)?.Clear();

            // When no bonus is due, an empty DData is returned as the success result.
            DData dData = new DData();

            if (bonus > 0)
            {
                player.GiveBonus(1142, bonus, "试炼塔");
                // The exported role bonus is returned under "bonus" so the client can show what
                // was given.
                DData _result1 = player.Role.ExportBonus();
                dData.Set("bonus", _result1);
            }

            return dData;
        }
    }
}
