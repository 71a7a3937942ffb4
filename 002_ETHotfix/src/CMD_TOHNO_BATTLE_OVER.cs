/*
 * Settles a Tohno battle. After the level checks, a server-side result is taken either from the
 * stored battle data (for a skipped battle) or from BattleHelper.QueryBattleAuto, and it must
 * agree with the client's isWin. The stored star bits are then merged with the client's, and
 * rewards are paid for each star count newly reached. A loss increases the daily count, and the
 * result is logged and recorded as task 1105.
 */
using System;
using ETModel;

namespace ETHotfix
{
    public class CMD_TOHNO_BATTLE_OVER : RoleCommand
    {
        public override ushort GetMsgID() => (ushort)MSGID.TOHNO_BATTLE_OVER;
        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            bool isWin = args.QueryBoolean("isWin");

            #region 验证等级
            int id = args.QueryInt("id");
            int starBit = args.QueryInt("B");
            TohnoLevelConfig levelConfig = TohnoLevelConfigCategory.Instance.Get(id);
            BattleType type = BattleType.Tohno;

            if (levelConfig == null)
            {
                return player.CommonError(type, "Data_Error");
            }
            if (!TohnoLevelConfigCategory.Instance.IsUnlock(player, levelConfig))
            {
                return player.CommonError(type, "Battle_NotMatch");
            }
            #endregion

            #region 战斗验证和数据格式化由后端完成 args 的数据结构和前端一致
            bool isJump = args.QueryBoolean("isJump");
            //战斗跳过不验证
            DData serverData = isJump ? player.GetBattleDb(type) : null;
            if (serverData == null)
            {
                // The level's SubId is written into args before the query so the verification sees
                // it.
                args.SetInt("subId",levelConfig.SubId);
                DData queryGround = await BattleHelper.QueryBattleAuto(type, player, args,BattleCheckKind.Default);
                if (queryGround != null)
                {
                    if (!ErrType.IsSuccess(queryGround))
                    {
                        // A failed verification also counts toward the daily limit checked in
                        // CMD_TOHNO_BATTLE.
                        player.Daily.TohnoBattleCount += 1;
                        return player.CommonError(type, queryGround);
                    }
                    
                    serverData = queryGround;
                }
            }

            // When a server result exists, a win flag that differs from the client's is rejected.
            if (serverData != null && serverData.QueryBoolean("iswin") != isWin)
            {
                return player.CommonError(type, "Battle_NotMatch");
            }
            #endregion
            // The battle is removed only after every check has passed. Error returns above leave
            // it registered.
            player.RemoveBattle(type);
            DData response = new DData();
            int destStar = player.TohnoInfo.GetTohnoStarByLevel(levelConfig.Chapter, levelConfig.SubId);
            int oldBit = player.TohnoInfo.GetStatBitByChapter(levelConfig.Chapter, levelConfig.SubId);
            int starAll = 0;
            int record = 0;
            //旧数据 + 本次解锁 + 本次通关
            for (int i = 0; i < 3; i++)
            {
                record.SetBit(i, oldBit.CheckBit(i) || starBit.CheckBit(i));
                if (record.CheckBit(i))
                {
                    starAll++;
                }
            }

            if (isWin)
            {
                // A destStar of 3 means every star was already earned, so no more star rewards are
                // paid.
                if (destStar != 3)
                {
                    var levelReward = levelConfig.GetBonusInfos();
                    bool setBit = false;
                    // Reward entry i pays for reaching star i+1. For example, destStar 1 and
                    // starAll 3 pay entries 1 and 2. Indexes beyond the reward list are skipped.
                    for(int i =destStar; i < starAll; i++)
                    {
                        if (levelReward.Count > i)
                        {
                            player.GiveBonus(levelReward[i].Type, levelReward[i].ClassId, levelReward[i].Amount, "远野之战");
                            setBit = true;
                        }
                    }

                    // The merged bits are saved only when at least one reward was paid.
                    if (setBit)
                    {
                        var exp = player.Role.ExportBonus();
                        response.Set("bonus", exp);
                        player.TohnoInfo.SetTohnoBit(levelConfig.Chapter, levelConfig.SubId, record);
                    }
                }
            }
            else
            {
                player.Daily.TohnoBattleCount += 1;
            }
            player.HornPassTohno(levelConfig.Chapter);
            response.Set("isWin", isWin);
            // The logged best star is the larger of starAll and destStar.
            DA.LogTohne(player, levelConfig.Chapter, levelConfig.SubId, isWin, starAll, starAll >= destStar ? starAll : destStar, args);
            player.Role.SetTaskRecord(1105, id);
            return response;
        }
    }
}
