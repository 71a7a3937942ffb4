using System;
using ETModel;

namespace ETHotfix
{
    public static class CampWarInfoExtension
    {
        /// <summary>
        /// Fixed value for every CampWarInfo; it does not read any field.
        /// </summary>
        public static int GetService(this CampWarInfo self) => 81;
        /// <summary> 是否已经加入报名 </summary>
        public static bool IsJoin(this CampWarInfo self) => self.Version > 0;
        /// <summary> 是否已经分配阵营 </summary>
        public static bool IsAssigned(this CampWarInfo self) => self.FactionId > 0;

        /// <summary> 申请进入战场 - 报名赛季 </summary>
        public static bool CanRequestEntry(this int state) => CampWarState.InSeason(state);

        /// <summary> 申请加入战场 - 许可报名 </summary>
        public static bool CanRequestJoin(this int state) => CampWarState.CanJoin(state);

        /// <summary> 申请领取投票代币 - 选拔阶段 </summary>
        public static bool CanRequestElection(this int state) =>  CampWarState.CanCandidacy(state) || CampWarState.CanVote(state);

        /// <summary> 允许报名/学院长执政申请 - 申报赛季 </summary>
        public static bool CanRequestCandidacy(this int state) => CampWarState.CanCandidacy(state);

        /// <summary> 允许投票 - 投票赛季 </summary>
        public static bool CanRequestVote(this int state) => CampWarState.CanVote(state);

        /// <summary> 允许宣战 - 宣战赛季 </summary>
        public static bool CanRequestBattle(this int state) => CampWarState.CanBattle(state);

        /// <summary> 允许广宣值操作 - 宣战/实战/防卫赛季 </summary>
        public static bool CanRequestPublicity(this int state) => state >= 7 && state <= 16;

        /// <summary> 在每次赛季结束后清楚数据 </summary>
        public static void ClearSeasonData(this CampWarInfo self)
        {
            self.Clear();
        }

        /// <summary> 撤销阵营 </summary>
        public static void RevokeFactionOnActivityEnd(this CampWarInfo self)
        {
            self.FactionId = 0;
        }
    }
}
