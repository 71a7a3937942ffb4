/*
 * Settles tournament points once bracket winners are already written into a group's slot array.
 * SettleSingleMatch handles one pair whose winner sits at a given slot. SettleMatches walks a
 * block of pairs whose winners follow the block. Both hand each side to SettleMemberScore, which
 * changes score and win streak and then pushes the new rank score.
 */
using System;
using ETModel;

namespace ETHotfix
{
    public static partial class ZoneDestinyArenaCupComponentSystem
    {
        internal static void SettleSingleMatch(ZoneDestinyArenaCupMemberContainer members, int[] array, int lhsIdx, int rhsIdx, int winnerIdx, long rankDate, int extraWinScore = 0)
        {
            if (array == null)
            {
                return;
            }

            int lhs = array[lhsIdx];
            int rhs = array[rhsIdx];
            // A pair with both slots empty is no match and changes nobody's points.
            if (lhs == 0 && rhs == 0)
            {
                return;
            }

            int winner = array[winnerIdx];
            ZoneDestinyArenaCupComponentSystem.SettleMemberScore(members.GetMember(lhs), lhs == winner, extraWinScore, rankDate);
            ZoneDestinyArenaCupComponentSystem.SettleMemberScore(members.GetMember(rhs), rhs == winner, extraWinScore, rankDate);
        }

        internal static void SettleMatches(ZoneDestinyArenaCupMemberContainer members, int[] array, int begin, int num, long rankDate, int extraWinScore = 0)
        {
            if (array == null)
            {
                return;
            }

            // 结算一轮比赛积分
            int end = begin + num;
            // Winners are stored right after the block, one per pair. With begin 0 and num 8,
            // pairs (0,1), (2,3), (4,5) and (6,7) read their winners from slots 8 to 11.
            int index = begin + num;
            for (int i = begin; i < end; i += 2)
            {
                // 打比赛的双方
                int lhs = array[i], rhs = array[i + 1];
                // An empty pair still uses up its result slot, so the pairs after it stay aligned
                // with their winners.
                if (lhs == 0 && rhs == 0) { index++; continue; }
                // 赢得比赛的一方
                int result = array[index++];
                ZoneDestinyArenaCupComponentSystem.SettleMemberScore(members.GetMember(lhs), lhs == result, extraWinScore, rankDate);
                ZoneDestinyArenaCupComponentSystem.SettleMemberScore(members.GetMember(rhs), rhs == result, extraWinScore, rankDate);
            }
        }

        internal static void SettleMemberScore(ZoneDestinyArenaCupMember member, bool isWin, int extraWinScore, long rankDate)
        {
            if (member == null)
            {
                return;
            }

            if (isWin)
            {
                // 赢取比赛：50分 + 连胜次数 + 额外附加
                member.Score += 50 + member.WinTimes + extraWinScore;
                // Points use the streak before it is raised: with WinTimes 2 and extraWinScore 100
                // a win adds 152, then WinTimes becomes 3.
                member.WinTimes++;
            }
            else
            {
                // 输掉比赛：扣1分
                member.Score -= 1;
                member.WinTimes = 0;
            }


            Api.Rank.TryInsert(RankType.DestinyArenaCupRank, member.Guid, member.GetRankScore(), rankDate, 0);
        }
    }
}
