/*
 * Stores one role's server-side profile fields under short string keys through the base getters
 * and setters. The fields cover mail bookkeeping, account and ban data, diamond totals, failure
 * and pass times, ranking power, race tower times and counts, old daily records, and one-time
 * flags. Login and chat bans share one time convention: 0 clears the ban, a negative time is
 * permanent, and a positive time is a duration turned into an end time. Packed counters and bit
 * flags go through static FragmentValue and BitFlagValue descriptors. Each call passes this
 * object, so the values live in each profile while the descriptors are shared.
 */
using System.Collections.Generic;

namespace ETModel
{
    public class SerProfileInfo : IRoleObject
    {
        public override string DataKey => "sp";

        /// <summary>
        /// Shared by every instance; each call passes this, so the stored value belongs to the
        /// profile that is passed.
        /// </summary>
        private static readonly FragmentValue s_RaceTower = new FragmentValue("ft_r", 16);
        private static readonly BitFlagValue s_StatusFlags = new BitFlagValue("sf", 1);
        private static readonly BitFlagValue s_FixFlags = new BitFlagValue("fix", 1);
        private static readonly FragmentValue s_EmallValue = new FragmentValue("0m", 5);
        private static readonly BitFlagValue s_CodeFlags = new BitFlagValue("code", 1);

        public SerProfileInfo(DDomain domain, DData db) : base(domain, db, true, true)
        { }

        #region 邮件

        public long EveryoneMailVersion
        {
            get => GetLong("ver_em");
            set => SetLong("ver_em", value);
        }

        public long MailFilterTime
        {
            get => GetInt("t_mf");
            set => SetLong("t_mf", value);
        }

        /// <summary>
        /// Drained by GetDeletedMails and extended by AddDeletedMail.
        /// </summary>
        public List<int> MailDeletedList
        {
            get => GetIntList("dl_m");
            set => Set("dl_m", value);
        }

        #endregion

        #region 用户信息

        public bool IsSandbox
        {
            get => GetBoolean("sandbox");
            set => SetBoolean("sandbox", value);
        }

        public int GmLevel
        {
            get => GetInt("gm");
            set => SetInt("gm", value);
        }

        public string Account
        {
            get => GetString("account");
            set => SetString("account", value);
        }

        public int Channel
        {
            get => GetInt("channel");
            set => SetInt("channel", value);
        }

        public int AppId
        {
            get => GetInt("appId");
            set => SetInt("appId", value);
        }

        public int DistId
        {
            get => GetInt("dist");
            set => SetInt("dist", value);
        }

        /// <summary>
        /// 禁止登陆解除时间
        /// </summary>
        public long BlockTime
        {
            get => GetLong("b_logint");
            set => SetLong("b_logint", value);
        }

        /// <summary>
        /// 禁止登陆原因
        /// </summary>
        public string BlockReason
        {
            get => GetString("b_login");
            set => SetString("b_login", value);
        }

        public string FirebaseToken
        {
            get => GetString("fbt");
            set => SetString("fbt", value);
        }

        /// <summary>
        /// 设定禁止登陆的时间
        /// </summary>
        /// <param name="time">0表示解除限制，小于0表示永久限制，大于0表示时间限制</param>
        /// <param name="reason"></param>
        public void SetBlockLogin(int time, string reason = null)
        {
            if (time == 0)
            {
                Remove("b_login");
                Remove("b_logint");
            }
            else
            {
                if (time > 0)
                    time += DateMgr.Game.Now;
                BlockTime = time;
                BlockReason = reason;
            }
        }

        /// <summary>
        /// 是否封禁登陆
        /// </summary>
        public bool IsBlockLogin
        {
            get
            {
                var time = BlockTime;
                return time != 0 && (time < 0 || time > DateMgr.Game.Now);
            }
        }

        /// <summary>
        /// 禁止聊天解除时间
        /// </summary>
        public long BanChatTime
        {
            get => GetLong("b_chatt");
            set => SetLong("b_chatt", value);
        }

        /// <summary>
        /// 禁止聊天原因
        /// </summary>
        public string BanChatReason
        {
            get => GetString("b_chat");
            set => SetString("b_chat", value);
        }

        /// <summary>
        /// 设定禁止聊天的时间
        /// </summary>
        /// <param name="time">0表示解除限制，小于0表示永久限制，大于0表示时间限制</param>
        /// <param name="reason"></param>
        public void SetBanChat(int time, string reason = null)
        {
            if (time == 0)
            {
                Remove("b_chat");
                Remove("b_chatt");
            }
            else
            {
                if (time > 0)
                    time += DateMgr.Game.Now;
                BanChatTime = time;
                BanChatReason = reason;
            }
        }

        /// <summary>
        /// 是否封禁聊天
        /// </summary>
        public bool IsBanChat
        {
            get
            {
                var time = BanChatTime;
                return time != 0 && (time < 0 || time > DateMgr.Game.Now);
            }
        }

        #endregion

        #region 充值返利

        /// <summary>
        /// 已领取返利
        /// </summary>
        public bool IsRebated
        {
            get => GetBoolean("rebate");
            set => SetBoolean("rebate", true);
        }

        #endregion

        #region 钱币

        /// <summary>
        /// Running totals kept in separate keys for diamonds gained and spent.
        /// </summary>
        public long GainDiamond
        {
            get => GetLong("add_d");
            set => SetLong("add_d", value);
        }

        public long UseDiamond
        {
            get => GetLong("use_d");
            set => SetLong("use_d", value);
        }

        #endregion

        #region 副本

        //性能推荐副本失败次数
        public int ChapterFailTimes
        {
            get => GetInt("ft_c");
            set => SetInt("ft_c", value);
        }

        //性能推荐通天塔失败次数
        public int TowerFailTimes
        {
            get => GetInt("ft_t");
            set => SetInt("ft_t", value);
        }

        public long LastChapterPassTime
        {
            get => GetLong("pt_cp");
            set => SetLong("pt_cp", value);
        }

        public long LastTowerPassTime
        {
            get => GetLong("pt_to");
            set => SetLong("pt_to", value);
        }

        #endregion

        #region 排行榜

        public long RankZoneHeroPower
        {
            get => GetLong("hero");
            set => SetLong("hero", value);
        }

        /// <summary>
        /// The stored key is whatever FigureType.GetRaceHerosStr returns for the race, so getting
        /// and setting must use the same race value.
        /// </summary>
        public long GetRankHeroPower(int race)
        {
            var saveKey = FigureType.GetRaceHerosStr(race);
            return GetLong(saveKey);
        }

        public void SetRankHeroPower(int race, long value)
        {
            var saveKey = FigureType.GetRaceHerosStr(race);
            SetLong(saveKey, value);
        }

        #endregion

        #region 种族之塔

        /// <summary>
        /// Types 1 to 6 each have their own key; every other value, including 0 and negative
        /// numbers, shares "pt_rt". GetLastRaceTowerTime must map types the same way.
        /// </summary>
        public void SetLastRaceTowerTime(int type, long time)
        {
            switch (type)
            {
                case 1:
                    SetLong("pt_rt1", time);
                    break;
                case 2:
                    SetLong("pt_rt2", time);
                    break;
                case 3:
                    SetLong("pt_rt3", time);
                    break;
                case 4:
                    SetLong("pt_rt4", time);
                    break;
                case 5:
                    SetLong("pt_rt5", time);
                    break;
                case 6:
                    SetLong("pt_rt6", time);
                    break;
                default:
                    SetLong("pt_rt", time);
                    break;
            }
        }

        /// <summary>
        /// Mirrors the mapping in SetLastRaceTowerTime.
        /// </summary>
        public long GetLastRaceTowerTime(int type)
        {
            switch (type)
            {
                case 1:
                    return GetLong("pt_rt1");
                case 2:
                    return GetLong("pt_rt2");
                case 3:
                    return GetLong("pt_rt3");
                case 4:
                    return GetLong("pt_rt4");
                case 5:
                    return GetLong("pt_rt5");
                case 6:
                    return GetLong("pt_rt6");
                default:
                    return GetLong("pt_rt");
            }
        }

        /// <summary>
        /// Adds 1 to the slot for type in the packed s_RaceTower value.
        /// </summary>
        public void AddRaceTowerTimes(int type)
        {
            s_RaceTower.Add(this, type, 1);
        }

        public int GetRaceTowerTimes(int type)
        {
            return s_RaceTower.Get(this, type);
        }

        #endregion

        #region 旧的每日活动记录

        public int DailyBossID
        {
            get => GetInt("dboss");
            set => SetInt("dboss", value);
        }

        public long DailyBossTime
        {
            get => GetLong("dbosst");
            set => SetLong("dbosst", value);
        }

        public int RaceTowerTime
        {
            get => GetInt("rtowert");
            set => SetInt("rtowert", value);
        }

        public int KuroshioBossID
        {
            get => GetInt("kuroshis");
            set => SetInt("kuroshis", value);
        }

        #endregion

        #region 一次性检查脏数据状态

        /// <summary>
        /// Uses bit number 1 of s_StatusFlags, so no other caller of SetStatus should reuse number
        /// 1.
        /// </summary>
        public bool GiftFirstFail
        {
            get => CheckStatus(1);
            set => SetStatus(1, value);
        }

        /// <summary>
        /// Uses bit number 2 of the same status flags.
        /// </summary>
        public bool IsEmallPushed
        {
            get => CheckStatus(2);
            set => SetStatus(2, value);
        }

        /// <summary>
        /// The stored key is the class id as decimal text, and stage selects a bit within that
        /// integer.
        /// </summary>
        public bool IsHeloQualityGiftPush(int classId, int stage)
        {
            return BitsHelper.CheckBit(GetInt(classId.ToString()), stage);
        }

        /// <summary>
        /// Reads the integer, changes one bit, and writes it back, so the other stages' bits are
        /// kept.
        /// </summary>
        public void SetHeroQualityGiftPush(int classId, int stage, bool flag = true)
        {
            string saveKey = classId.ToString();
            var value = GetInt(saveKey);
            BitsHelper.SetBit(ref value, stage, flag);
            SetInt(saveKey, value);
        }

        /// <summary>
        /// 是否设置过状态
        /// </summary>
        public bool CheckStatus(int no)
        {
            return s_StatusFlags.Check(this, no);
        }

        /// <summary>
        /// 设置状态
        /// </summary>
        public void SetStatus(int no, bool flag = true)
        {
            s_StatusFlags.Set(this, no, flag);
        }

        /// <summary>
        /// A test-and-set: it returns true only when the flag was clear and has just been set, and
        /// false if it was already set.
        /// </summary>
        public bool TrySetStatus(int no)
        {
            if (s_StatusFlags.Check(this, no))
                return false;
            s_StatusFlags.Set(this, no, true);
            return true;
        }

        public bool CheckFixed(int no)
        {
            return s_FixFlags.Check(this, no);
        }

        public void SetFixed(int no, bool flag = true)
        {
            s_FixFlags.Set(this, no, flag);
        }

        /// <summary>
        /// Works like TrySetStatus, but on the separate fix flags, so the two sets of numbers do
        /// not collide.
        /// </summary>
        public bool TrySetFixed(int no)
        {
            if (s_FixFlags.Check(this, no))
                return false;
            s_FixFlags.Set(this, no, true);
            return true;
        }

        #endregion

        #region 尝试性功能

        /// <summary>
        /// A per-id counter held in the packed s_EmallValue; Set replaces the count while Add and
        /// Sub change it.
        /// </summary>
        public int GetEmall(int id)
        {
            return s_EmallValue.Get(this, id);
        }

        public void SetEmall(int id, int times)
        {
            s_EmallValue.Set(this, id, times);
        }

        public void AddEmall(int id, int times = 1)
        {
            s_EmallValue.Add(this, id, times);
        }

        public void SubEmall(int id, int times = 1)
        {
            s_EmallValue.Sub(this, id, times);
        }

        /// <summary>
        /// Per-id flags kept apart from the status and fix flags.
        /// </summary>
        public bool IsShareCoded(int id)
        {
            return s_CodeFlags.Check(this, id);
        }

        public void SetShareCoded(int id, bool flag = true)
        {
            s_CodeFlags.Set(this, id, flag);
        }

        #endregion

        #region 礼包码

        public int GiftCodeTimes
        {
            get => GetInt("gc_t");
            set => SetInt("gc_t", value);
        }

        #endregion

        /// <summary>
        /// Appends without checking for duplicates and writes the list back, so the first id
        /// creates the list.
        /// </summary>
        public void AddDeletedMail(int id)
        {
            var list = MailDeletedList ?? new List<int>();
            list.Add(id);
            MailDeletedList = list;
        }

        /// <summary>
        /// Hands out the stored ids once and clears them. It returns null when none are stored, and
        /// a second call then returns null too.
        /// </summary>
        public List<int> GetDeletedMails()
        {
            var list = MailDeletedList;
            if (list != null) MailDeletedList = null;
            return list;
        }
    }
}
