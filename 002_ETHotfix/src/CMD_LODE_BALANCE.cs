/*
 * Settles a Lode battle that CMD_LODE_CHALLENGE (6013) registered. It checks the lode, level and
 * seed against the registered battle, then takes a verified result either from the stored battle
 * record or from BattleHelper.QueryBattleAuto. A client win flag that disagrees with that result
 * is rejected. On a win the lode rises one level and grants that level's bonus, and the response
 * carries the exported bonus and the win flag.
 */
using ETModel;

namespace ETHotfix
{
    public class CMD_LODE_BALANCE : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 6014;
        }

        public override async ETTask<DData> ProcessCommand(Role role, DData args)
        {
            var id = args.QueryInt("id");
            var isWin = args.QueryBoolean("isWin");
            var level = args.QueryInt("level");
            var battleType = BattleType.Lode;
            var lode = role.Lodes.Get(id);
            
            if(lode == null)
            {
                return role.Player.CommonError(battleType, "Data_Error");
            }
            if(level != lode.Level)
            {
                Log.Error($"矿脉挑战战斗关卡不匹配：{level}-----{lode.Level}");
                return role.Player.CommonError(battleType, "Battle_NotMatch");
            }
            var seed = args.QueryLong("seed");
            // Seed 0 is refused outright, so a battle must have been registered with a real seed.
            if(seed == 0 || seed != role.Player.GetBattleSeed(battleType))
            {
                return role.Player.CommonError(battleType, "Battle_NotMatch");
            }
            var isJump = args.QueryBoolean("isJump");
            // With isJump the battle record stored for this battle type is used, and without one
            // it falls back to full verification.
            var logDb = isJump ? role.Player.GetBattleDb(battleType) : null;
            if (logDb == null)
            {
                logDb = await BattleHelper.QueryBattleAuto(battleType, role.Player, args);
                // A null result here leaves logDb null, and the client's isWin is then accepted
                // without comparison.
                if (logDb != null)
                {
                    if (!logDb.IsSuccess())
                    {
                        return role.Player.CommonError(battleType, logDb);
                    }
                }
            }
            if(logDb != null && logDb.QueryBoolean("iswin") != isWin)
            {
                 return role.Player.CommonError(battleType, "Battle_NotMatch");
            }
            // The battle is removed whether the fight was won or lost.
            role.Player.RemoveBattle(battleType);
            if (isWin)
            {
                // The level rises before the config lookup, so clearing level 4 pays the bonus
                // configured for level 5.
                lode.Level ++;
                var config = lode.GetLodeConfig(lode.Level);
                var bonus = config.GetBonusInfos();
                role.GiveBonus(bonus, "矿脉挑战");
                // The high record is only ever raised.
                if(role.GetRecord(RecordKey.LODE_CHELLAGE_HIGH) < lode.Level)
                {
                    role.SetRecord(RecordKey.LODE_CHELLAGE_HIGH, lode.Level);
                }
            }
            var response = new DData();
            var dataBonus = role.ExportBonus();
            response.Set("bonus", dataBonus);
            response.Set("isWin", isWin);
            DA.LogMineChallenge(role, lode, isWin, level);
            return response;
        }
    }
}
