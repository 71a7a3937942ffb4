/*
 * Clears the hook battle of the given type. A normal or tower battle whose Flag is 2 and which has
 * a begin time is the exception: it is left running and still reported as success.
 */
using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// 清除挂机战斗
    /// </summary>
    public class CMD_HOOK_CLAERBATTLE : RoleCommand
    {
        public override ushort GetMsgID()
        {
            return 5007;
        }

        public override async ETTask<DData> ProcessCommand(Player player, DData args = null)
        {
            int battleType = args.QueryInt("battleType");
            HookBattleEns hookBattle = player.HookBattles.Get(battleType);
            // An unknown type fails without clearing anything.
            if (hookBattle == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            // 用于切到后台时，客户端请求清除挂机数据
            if (battleType == (int)BattleType.Normal || battleType == (int)BattleType.Tower)
            {
                if (hookBattle.Flag == 2 && hookBattle.BeginTime > 0)
                {
                    return await ResponseUtil.SuccessTask();
                }
            }
            hookBattle.Clear();

            return await ResponseUtil.SuccessTask();
        }
    }
}
