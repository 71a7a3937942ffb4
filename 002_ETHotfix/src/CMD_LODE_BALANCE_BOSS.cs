/*
 * Settles a lode boss fight for message 6019. It checks the config and the role's boss state,
 * compares the client's win flag with the server's battle record, and clears that record. On a win
 * it grants the config's rewards and advances the boss state: from BossType.可挑战 the role moves to
 * 小时内 with a deadline in LodeBossTime, and from 小时内 it moves to 自身已通关 and raises LodeBossLevel.
 * The response carries the exported bonus and the win flag.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 矿脉Boss结算
    /// </summary>
    public class CMD_LODE_BALANCE_BOSS : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 6019;
        }
        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            // The client-reported result. It is compared below with the battle record when one
            // exists.
            bool isWin = args.QueryBoolean("isWin", false);
            int level = args.QueryInt("level", 0);
            int battleLevelId = args.QueryInt("id", 0);
            LodeBossConfig battleLevelConfig = LodeBossConfigCategory.Instance.Get(battleLevelId);
            BattleType battleType = BattleType.LodeBoss;
            if (battleLevelConfig==null)
            {
                return role.Player.CommonError(battleType, ErrType.Data_Error);
            }
            // Settlement is refused in BossType.自身已通关 and 未通过, so only the other states, such as
            // 可挑战 and 小时内, can settle.
            if (role.Profile.LodeBossType==BossType.自身已通关||role.Profile.LodeBossType==BossType.未通过)
            {
                return role.Player.CommonError(battleType, ErrType.Data_Error);
            }
            bool jump =args.QueryBoolean("isJump");
            // A skipped fight reads the stored battle result first. If the fight was not skipped,
            // or nothing is stored, BattleHelper.QueryBattleAuto supplies the result, and an error
            // from it is returned as it is.
            DData dbDdata = jump ? role.Player.GetBattleDb(battleType) : null;
            if (dbDdata == null)
            {
                dbDdata = await BattleHelper.QueryBattleAuto(battleType, role.Player, args);
                if (dbDdata != null && !ErrType.IsSuccess(dbDdata))
                {
                    return role.Player.CommonError(battleType, dbDdata);
                }
            }
            // When no record is found at all, this check is skipped and the client's isWin stands.
            if (dbDdata != null && dbDdata.QueryBoolean("iswin") != isWin)
            {
                return role.Player.CommonError(battleType, ErrType.Battle_NotMatch);
            }
            // The record is removed on both win and loss, before any reward or state change.
            role.Player.RemoveBattle(battleType);
            if (isWin)
            {
                List<BonusInfo> reward = battleLevelConfig.GetBonusInfos();
                role.GiveBonus(reward, "矿脉挑战");
                if (role.Profile.LodeBossType ==BossType.可挑战)
                {
                    //首次通过
                    role.Profile.LodeBossType = BossType.小时内;
                  
                    // The deadline is the current game time plus 21600, in the same units as
                    // DateMgr.Game.Now.
                    role.Profile.LodeBossTime = DateMgr.Game.Now + 21600;
                    role.AddTaskRecord(TaskType.MineBoss, 1);
                    LodeBossConfig ret = LodeBossConfigCategory.Instance.GetConfig(role.Profile.LodeBossLevel, BossType.可挑战);
                    DA.LogMineBoss(role, 0, ret.Id, ret.Level, false);
                }
                else if (role.Profile.LodeBossType == BossType.小时内)
                {
                    //刷新Boss
                    role.Profile.LodeBossType = BossType.自身已通关;
                    // The level rises only on the win made in state 小时内. The first win, from 可挑战,
                    // leaves it unchanged.
                    role.Profile.LodeBossLevel++;
                    role.AddTaskRecord(TaskType.MineBoss, 1);
                }
                role.Player.AddGlobalAttrRecord(GlobalAttrRequire.PassLodeBoss, 1);
            }
            else
            {
                role.UpdateBattleLevelCache(20, false);
            }
            DData scriptJson = new DData();
            DData bonus = role.ExportBonus();
            scriptJson.Set("bonus", bonus);
            scriptJson.Set("isWin", isWin);
            // Logged with type 2 on every settlement, win or loss, using the requested config id
            // and its level.
            DA.LogMineBoss(role, 2, battleLevelId, battleLevelConfig.Level, isWin);
            return scriptJson;
        }
    }

}
