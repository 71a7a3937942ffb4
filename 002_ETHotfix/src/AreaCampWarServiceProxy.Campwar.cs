using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public partial class AreaCampWarServiceProxy
    {
        /// <summary>
        /// A player's auction account as the records query answers it: its refund (amount and
        /// version), the lots it watches, and whether the auction is on. The keys are guessed (the
        /// refund claim answers "amount" and "version").
        /// </summary>
        DData MapAuctionPlayerData(AreaCampWarAuctionPlayer player, bool auctioning)
        {
            return new DData("auctioning", auctioning,
                "amount", player.RefundAmount,
                "version", player.RefundVersion,
                "watch", player.WatchedLotIds);
        }

        /// <summary>
        /// Sends the deliveries of one game server (by app id) to it, where AS2G_AREA_CAMPWAR_AUCTION_DELIVERY
        /// mails them; an unknown server or a failed reply is logged.
        /// </summary>
        async ETTask SendAuctionDeliveryAsync(int appId, List<CampWarAuctionDeliveryData> deliveries, long version)
        {
            var server = GameServerConfigCategory.Instance.Get(appId);
            if (server == null)
            {
                Log.Error($"余烬纷争拍卖发放失败，找不到区服{appId}，共{deliveries.Count}条");
                return;
            }
            var response = await SendDist(server.DistId, IMSGID.AS2G_AREA_CAMPWAR_AUCTION_DELIVERY,
                new DData("list", deliveries, "version", version));
            if (!ErrType.IsSuccess(response))
            {
                Log.Error($"余烬纷争拍卖发放失败，区服{appId}，共{deliveries.Count}条");
            }
        }
    }
}
