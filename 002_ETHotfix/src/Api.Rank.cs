using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ETModel;

namespace ETHotfix
{
    public partial class Api
    {
        private static IRankApi rank;

        /// <summary>
        /// The boards of a server: a game server (an AllServer too, whose roles' inserts are the game's) its own
        /// RankComponent, an area (region) server its AreaRankComponent, a zone server its ZoneRankComponent.
        /// </summary>
        public static IRankApi Rank => rank ??= App.AppType.Is(AppType.Game) ? new GameRankApi()
                : App.AppType.Is(AppType.Region | AppType.Area) ? new AreaRankApi()
                : App.AppType.Is(AppType.Zone) ? new ZoneRankApi() : new GameRankApi();

        public abstract partial class IRankApi
        {
            /// <summary>
            /// A role's insert without a subType goes to subType 0, as RankComponentSystem's role forms do.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public ETTask<bool> TryInsertAsync(Role role, int type, long score, long rankDate = 0, long joinTime = 0)
                => TryInsertAsync(role, type, 0, score, rankDate, joinTime);

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public void TryInsert(Role role, int type, long score, long rankDate = 0, long joinTime = 0)
                => TryInsertAsync(role, type, 0, score, rankDate, joinTime).Coroutine();

            /// <summary>
            /// The dist (per game server) forms without a subType go to subType 0, as the other simplified forms.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public void TryInsertDist(int type, string guid, long score, long rankDate = 0, long joinTime = 0)
                => TryInsertDistAsync(type, 0, guid, score, rankDate, joinTime).Coroutine();

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public ETTask TryInsertDistAsync(int type, Dictionary<int, Dictionary<string, int>> datas, long rankDate = 0, long joinTime = 0)
                => TryInsertDistAsync(type, 0, datas, rankDate, joinTime);

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public ETTask BalanceDistsRankAsync(int type, long rankDate, long bonusTime, int balanceType = 0)
                => BalanceDistsRankAsync(type, 0, rankDate, bonusTime, balanceType);
        }
    }
}
