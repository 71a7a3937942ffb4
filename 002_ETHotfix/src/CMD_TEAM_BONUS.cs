/*
 * Pays the recommended-team reward for each hero in a configured team. A hero counts when the
 * player has a 1509 record for it and has not yet been paid for its index. The payout is
 * HeroBonusNum of item HeroBonus for each newly counted hero, and each paid index is marked in the
 * profile.
 */
using ETModel;
using System.Collections.Generic;

namespace ETHotfix
{
    //领取奖励
    public class CMD_TEAM_BONUS : RoleCommand
    {
        public override ushort GetMsgID() => 3013;

        public override async ETTask<DData> ProcessCommand(Player player, DData args)
        {
            int team = args.QueryInt("team", 0);
            RecommendTeamConfig config = RecommendTeamConfigCategory.Instance.Get(team);
            if (config == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            int[] heroList = config.HeroList;
            if (heroList == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            int count = 0;
            int received = 0;
            List<int> list = new List<int>();
            // Heroes without the record count toward neither tally; e.g. 5 heroes with 2 recorded
            // and unpaid and 1 paid give count 2 and received 1.
            for (int i = 0, length = heroList.Length; i < length; i++)
            {
                if (!player.HasRecord(1509, heroList[i]))
                    continue;

                if (!player.Profile.IsRecommendHeroBonusRecived(team, i))
                {
                    count++;
                    list.Add(i);
                    continue;
                }

                received++;
            }
            // Reward_Received is reported only when every hero has been paid; otherwise, with
            // nothing new, Unit_Team_UnFinish is reported.
            if (received == heroList.Length)
            {
                return ResponseUtil.CommonError("Reward_Received");
            }
            if (count <= 0)
            {
                return ResponseUtil.CommonError("Unit_Team_UnFinish");
            }

            // Indices are marked with config.Id before the bonus is given.
            foreach (var i in list)
            {
                player.Profile.SetRecommendHeroBonus(config.Id, i);
            }
            
            // For example, HeroBonusNum 50 with count 2 grants 100 of item HeroBonus.
            player.GiveBonus(config.HeroBonus, config.HeroBonusNum * count, "推荐阵容奖励");
            DData result = await ResponseUtil.SuccessTask();
            return result;
        }
    }
}
