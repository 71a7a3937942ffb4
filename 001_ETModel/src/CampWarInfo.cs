/*
 * Holds one role's camp war record under the "campwar" data key as ten typed values, keys p1 to
 * p10. Each getter reads with a default of 0 or false. Each setter goes through a CompareSet call
 * given that same default, so reader and writer agree on what an absent value means. The
 * constructor passes two true flags to IRoleObject and adds no logic of its own.
 */
namespace ETModel
{
    /// <summary>
    /// 勋章争霸的信息
    /// </summary>
    public class CampWarInfo : IRoleObject
    {
        public override string DataKey => "campwar";

        /// <summary>
        /// 比赛版本
        /// </summary>
        public long Version
        {
            get => GetLong("p1", 0);
            // Version is the only long here; every other counter is an int, so it cannot hold
            // values above int.MaxValue.
            set => CompareSetLong("p1", value, 0);
        }

        /// <summary>
        /// 阵营ID
        /// </summary>
        public int FactionId
        {
            get => GetInt("p2", 0);
            set => CompareSetInt("p2", value, 0);
        }

        /// <summary>
        /// 阵营票数
        /// </summary>
        public int VoteNo
        {
            get => GetInt("p3", 0);
            set => CompareSetInt("p3", value, 0);
        }

        /// <summary>
        /// 今日已使用的攻击令牌数
        /// </summary>
        public int AttackTokenUsed
        {
            get => GetInt("p4", 0);
            set => CompareSetInt("p4", value, 0);
        }

        /// <summary>
        /// 今日已使用的迁城卷轴数
        /// </summary>
        public int MoveTokenUsed
        {
            get => GetInt("p5", 0);
            set => CompareSetInt("p5", value, 0);
        }

        /// <summary>
        /// 累计战斗次数
        /// </summary>
        public int AttackTimes
        {
            get => GetInt("p6", 0);
            set => CompareSetInt("p6", value, 0);
        }

        /// <summary>
        /// 今日已购买次数
        /// </summary>
        public int ShopBuyTimes
        {
            get => GetInt("p7", 0);
            set => CompareSetInt("p7", value, 0);
        }

        /// <summary>
        /// 累计获得勋绩
        /// </summary>
        public int HonorGained
        {
            get => GetInt("p8", 0);
            set => CompareSetInt("p8", value, 0);
        }

        /// <summary>
        /// 当前占领城池数
        /// </summary>
        public int OccupyCityCount
        {
            get => GetInt("p9", 0);
            set => CompareSetInt("p9", value, 0);
        }

        /// <summary>
        /// 拍卖分红是否已领取
        /// </summary>
        public bool AuctionDividendClaimed
        {
            // The only boolean value; it reads as false, not yet claimed, until something sets it.
            get => GetBoolean("p10", false);
            set => CompareSetBoolean("p10", value, false);
        }

        public CampWarInfo(DDomain domain, DData db)
			: base(domain, db, true, true)
		{
		}
    }
}
