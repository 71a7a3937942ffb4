/*
 * Holds one role's castle peak record under the "castlepeak" key. It keeps integer counters and
 * ids under p1 to p10 and "ms", plus three bit-flag sets for worship, region rewards and task
 * rewards. Each flag set is a static BitFlagValue32 descriptor shared by all instances, and the
 * Set, Check and Clear wrappers pass this object and an index to it. Region and Score write
 * through CompareSetInt with the same default their getters use, while the other integer setters
 * call SetInt directly.
 */
namespace ETModel
{
    /// <summary>
    /// 神之遗迹的信息
    /// </summary>
    public class CastlePeakInfo : IRoleObject
    {
        /// <summary>
        /// Static and shared by every CastlePeakInfo; the three sets each use length 1 and differ
        /// only in their encode string.
        /// </summary>
        private static readonly BitFlagValue32 s_WorshipFlags =
            new BitFlagValue32(encode: "0a", length: 1);

        private static readonly BitFlagValue32 s_RegionFlags =
            new BitFlagValue32(encode: "0b", length: 1);

        private static readonly BitFlagValue32 s_TaskFlags =
            new BitFlagValue32(encode: "0c", length: 1);

        public override string DataKey => "castlepeak";

        /// <summary>
        /// 进攻诸神次数
        /// </summary>
        public int GodBattleCount
        {
            get => GetInt("p1", 0);
            set => SetInt("p1", value);
        }

        /// <summary>
        /// 购买诸神挑战的次数
        /// </summary>
        public int GodBuyBattle
        {
            get => GetInt("p2", 0);
            set => SetInt("p2", value);
        }

        /// <summary>
        /// 当前探索的诸神
        /// </summary>
        public int God
        {
            get => GetInt("p3", 0);
            set => SetInt("p3", value);
        }

        /// <summary>
        /// 当前探索的区域, 9为结算
        /// </summary>
        public int Region
        {
            // Defaults to 1, not 0, so a role with no stored region reads as region 1; the setter
            // passes the same default.
            get => GetInt("p4", 1);
            set => CompareSetInt("p4", value, 1);
        }

        /// <summary>
        /// 本场分数
        /// </summary>
        public int Score
        {
            get => GetInt("p5", 0);
            set => CompareSetInt("p5", value, 0);
        }

        /// <summary>
        /// 今日挑战次数
        /// </summary>
        public int BattleCount
        {
            get => GetInt("p6", 0);
            set => SetInt("p6", value);
        }

        /// <summary>
        /// 贡献排名
        /// </summary>
        public int GodRank
        {
            get => GetInt("p7", 0);
            set => SetInt("p7", value);
        }

        /// <summary>
        /// 历史最大诸神分数
        /// </summary>
        public int MaxGodScore
        {
            get => GetInt("p8", 0);
            set => SetInt("p8", value);
        }

        /// <summary>
        /// 地图赞助的英雄id
        /// </summary>
        public int GodHost
        {
            get => GetInt("p9", 0);
            set => SetInt("p9", value);
        }

        /// <summary>
        /// 地图赞助返利
        /// </summary>
        public int GodCookie
        {
            get => GetInt("p10", 0);
            set => SetInt("p10", value);
        }

        /// <summary>
        /// 最大诸神ID
        /// </summary>
        public int MaxScore
        {
            // Stored under "ms", outside the p-numbered keys.
            get => GetInt("ms", 0);
            set => SetInt("ms", value);
        }

        /// <summary>
        /// Only ever sets the flag to true; ClearWorship is the way to reset worship flags.
        /// </summary>
        public void SetWorship(int index)
        {
            s_WorshipFlags.Set(this, index, true);
        }

        public bool CheckWorship(int index)
        {
            return s_WorshipFlags.Check(this, index);
        }

        /// <summary>
        /// Clears worship flags up to maxNo, which is 30 when omitted; the descriptor decides
        /// exactly which indices that covers.
        /// </summary>
        public void ClearWorship(int maxNo = 30)
        {
            s_WorshipFlags.Clear(this, maxNo);
        }

        /// <summary>
        /// 设置区域奖励领取标志
        /// </summary>
        public void SetRegionReward(int index)
        {
            s_RegionFlags.Set(this, index, true);
        }

        /// <summary>
        /// 检查区域奖励是否已领取
        /// </summary>
        public bool CheckRegionReward(int index)
        {
            return s_RegionFlags.Check(this, index);
        }

        /// <summary>
        /// 设置任务奖励领取标志
        /// </summary>
        public void SetTaskReward(int index)
        {
            s_TaskFlags.Set(this, index, true);
        }

        /// <summary>
        /// 检查任务奖励是否已领取
        /// </summary>
        public bool CheckTaskReward(int index)
        {
            return s_TaskFlags.Check(this, index);
        }

        /// <summary>
        /// Passes two true flags to IRoleObject, as the other role objects here do.
        /// </summary>
        public CastlePeakInfo(DDomain domain, DData db)
            : base(domain, db, true, true)
        {
        }
    }
}
