/*
 * Keeps a role's counters and flags for the day in its backing data. Each property reads and
 * writes one short key through the inherited typed getters and setters, passing 0 or false as the
 * default. Per-id counts build their key from a prefix plus the id, so several ids share one
 * prefix. Rank worship instead goes through a shared BitFlagValue on the "rw" key.
 */
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 日常数据: the role's daily data (the role's day count and what is counted per day).
    /// </summary>
    public class DailyData : IRoleObject
    {
        public override string DataKey
        {
            get { return "daily"; }
        }

        public DailyData(DDomain domain, DData db) : base(domain, db, true, true) { }

        //当前天数
        public int Day
        {
            get { return GetInt("day", 0); }
            set { SetInt("day", value); }
        }

        //开服天数
        public int ServerDay
        {
            get { return GetInt("serverDay", 0); }
            set { SetInt("serverDay", value); }
        }

        // The keys below are guessed.

        //今日活跃度
        public int Active
        {
            get { return GetInt("active", 0); }
            set { SetInt("active", value); }
        }

        //今日充值 and 今日游戏内充值
        public int Charge
        {
            get { return GetInt("charge", 0); }
            set { SetInt("charge", value); }
        }

        public int GameCharge
        {
            get { return GetInt("gcharge", 0); }
            set { SetInt("gcharge", value); }
        }

        //今日现金充值 (key guessed)
        public int RealCharge
        {
            get { return GetInt("rcharge", 0); }
            set { SetInt("rcharge", value); }
        }

        //今日已领奖的分享抽卡 ids (key guessed)
        public List<string> ShareDrawRecords
        {
            get { return GetStringList("sdr"); }
            set { Set("sdr", value); }
        }

        //今日免费快速探索次数
        public int ExploreQuickFreeTimes
        {
            get { return GetInt("eqf", 0); }
            set { SetInt("eqf", value); }
        }

        //今日快速探索次数
        public int ExploreQuickTimes
        {
            get { return GetInt("eqt", 0); }
            set { SetInt("eqt", value); }
        }

        //今日免费抽取次数
        public int FreeDrawTimes
        {
            get { return GetInt("fdt", 0); }
            set { SetInt("fdt", value); }
        }

        //今日免费普通抽取次数
        public int FreeNormalDrawTimes
        {
            get { return GetInt("fndt", 0); }
            set { SetInt("fndt", value); }
        }

        //今日免费形态抽取次数
        public int FreeShapeDrawTimes
        {
            get { return GetInt("fsdt", 0); }
            set { SetInt("fsdt", value); }
        }

        //今日免费遗迹抽取次数
        public int RemnantFreeDrawTimes
        {
            get { return GetInt("rfdt", 0); }
            set { SetInt("rfdt", value); }
        }

        //今日友情点次数
        public int FriendPointTimes
        {
            get { return GetInt("fpt", 0); }
            set { SetInt("fpt", value); }
        }

        //今日红包次数
        public int RedPacketDailyTimes
        {
            get { return GetInt("rpt", 0); }
            set { SetInt("rpt", value); }
        }

        //今日悬赏刷新次数
        public int RewardBoardRefreshTimes
        {
            get { return GetInt("rbrt", 0); }
            set { SetInt("rbrt", value); }
        }

        //今日远野战斗次数
        public int TohnoBattleCount
        {
            get { return GetInt("tbc", 0); }
            set { SetInt("tbc", value); }
        }

        //今日矿脉首领已刷新
        public bool RefreshLodeBoss
        {
            get { return GetBoolean("rlb", false); }
            set { SetBoolean("rlb", value); }
        }

        //今日商城购买次数, by goods id
        public int GetEmall(int id)
        {
            // The key is the prefix followed by the id as decimal text, so goods id 12 reads
            // "em12" and gets the default 0 when nothing is stored.
            return GetInt("em" + id, 0);
        }

        public void AddEmall(int id, int count)
        {
            // Read-modify-write through GetEmall: a stored 3 with count 2 is saved as 5. No upper
            // bound is checked here.
            SetInt("em" + id, GetEmall(id) + count);
        }

        public void SubEmall(int id, int count)
        {
            // Mirrors AddEmall and stores the difference as is, so a stored 1 minus count 2 is
            // saved as -1.
            SetInt("em" + id, GetEmall(id) - count);
        }

        //今日英雄升级礼包, by config id
        public int GetDailyUnitUpFlag(int id)
        {
            return GetInt("uu" + id, 0);
        }

        public void SetDailyUnitUpFlag(int id, int count)
        {
            // Overwrites the value under "uu" + id instead of adding to it, unlike AddEmall.
            SetInt("uu" + id, count);
        }

        //今日排行榜膜拜, by config id
        public static readonly BitFlagValue RankWorshipFlags = new BitFlagValue(encode: "rw", length: 1);

        public bool IsRankWorshiped(int id)
        {
            // RankWorshipFlags is static and shared by every DailyData, so this object is passed
            // in as the target of the check.
            return RankWorshipFlags.Check(this, id);
        }

        public void SetRankWorship(int id, bool flag)
        {
            // Goes through the same shared BitFlagValue as IsRankWorshiped, so a flag set here is
            // what that method reads back.
            RankWorshipFlags.Set(this, id, flag);
        }

        //今日充值加成2 (the charge buff 2 state of the day)
        public DData ChargeBuff2Data
        {
            get { return GetData("cb2"); }
            set { Set("cb2", value); }
        }
    }
}
