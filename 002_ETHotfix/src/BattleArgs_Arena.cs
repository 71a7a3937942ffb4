/*
 * Arena battles ask for a Battle-mode check and are limited to 180 seconds. FillData picks one of
 * the player's stored enemy teams, copies the enemy's other top-level fields into it except teams
 * and ActorId, and sets it as eteam; it returns null.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public class BattleArgs_Arena : BaseBattleArgs
    {
        protected override bool PreCheck()
        {
            return base.PreCheck();
        }

        protected override BattleCheckKind GetCheckKind()
        {
            return BattleCheckKind.Battle;
        }
        protected override int GetMaxTime() => 180;

        protected override DData FillData(DData battleDb)
        {
            var index = args.QueryInt("index");
            var fbDb = player.GetBattleEnemy(battleType);
            var teamsDb = fbDb.QueryData("teams");
            List<string> tlist = new List<string>(teamsDb.Keys);
            // The index is 1-based: with three teams only 1 to 3 are valid, and index 2 reads
            // tlist[1]. Any other value logs an error and returns before eteam is set.
            if (index < 1 || index > tlist.Count)
            {
                Log.Error($"竞技场队伍序号无效: {index}/{tlist.Count}");
                return null;
            }
            var eteam = teamsDb.QueryData(tlist[index - 1]);
            foreach (var kv in fbDb)
            {
                if(kv.Key == "teams")
                    continue;
                if(kv.Key == "ActorId")  // 战场中玩家角色id为PlayerId
                    continue;
                eteam.Add(kv.Key, kv.Value);
            }

            battleDb.SetData("eteam", eteam);
            return null;
        }
    }
}
