/*
 * Runs a zone-wide lucky-code draw driven by a chained timer whose state packs a stage number and
 * a phase. During the Exchange phase each request gets the next sequential code, and the code's
 * role is recorded in the table. At Balance the codes are partly shuffled and split into prize
 * tiers sized by CommonConfig.LuckyCodePrizes, with duplicate roles swapped out within each tier.
 * At Display the result is archived to the board, mailed tier by tier, and a per-role
 * participation reward is sent. The profile keeps the timer's version and state so a restart
 * resumes the same period, and the display and board commands turn winners into ranked members
 * with figure data.
 */
namespace ETHotfix
{
    using ETModel;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using static AppErrors;

    /// <summary>
    /// 主题幸运码兑换
    /// </summary>
    public class ZTheme_LuckyCode : AZoneThemeDomainHandler<ZoneLuckyCode>
    {
        /// <summary>
        /// Replaced on each StartTimer call. The exchange and display commands read its state to
        /// check the current phase, so it must exist before those commands run.
        /// </summary>
        private ChainTimer m_Timer; //!< 计时器

        /// <summary>
        /// 销毁
        /// </summary>
        protected override void OnDispose()
        {
            m_Timer?.Dispose();
            m_Timer = null;
        }

        /// <summary>
        /// 初始化计时器
        /// </summary>
        protected override void StartTimer()
        {
            ZoneLuckyCodeProfile profile = Domain.Profile;
            long vsn = profile.Version;
            // A stored version from a different start time means the saved domain data belongs to
            // another run, so it is wiped. A version of 0 means nothing was recorded yet, and the
            // data is kept.
            if (vsn > 0 && vsn != StartTime)
            {
                Domain.Clear();
            }

            // The previous timer is disposed first so that only one timer calls OnTimer when the
            // theme is rescheduled.
            m_Timer?.Dispose();
            m_Timer = ThemeLuckyCodeConfig.CreateTimer(Config, StartTime);
            // Passes the version and state last persisted by OnTimer so the timer can pick up from
            // the phase already reached.
            m_Timer.SetHandler(OnTimer).Start(profile.Version, profile.State);
        }

        /// <summary>
        /// 抽取待兑换的主题券
        /// </summary>
        /// <param name="table"></param>
        /// <param name="codes"></param>
        /// <param name="prizes"></param>
        /// <param name="roles"></param>
        /// <param name="from"></param>
        /// <param name="count"></param>
        private static void Select(ZoneLuckyCodeTable table, int[] codes, int[] prizes, string[] roles,
            int from, int count)
        {
            // Assigns roles to the winning slots [from, to) of one tier. codes is the full
            // shuffled list and prizes is its winning prefix. Both hold the same code at each
            // index below prizes.Length, and every swap updates both, so that stays true. Codes
            // after this tier, including later tiers' slots, form the reserve, so a swapped-out
            // duplicate moves to a later position and may still win a lower tier.
            int num = codes.Length;

            // to is clamped to the number of codes, so a tier larger than what is left only fills
            // the remaining slots. div holds only the roles placed in this tier, so a role can
            // still win in another tier.
            int to = Math.Min(from + count, num);
            int seek = to;
            HashSet<string> div = new HashSet<string>(to - from);

            // 宽限时间内重复势力的只会兑换到一个
            for (int i = from; i < to; i++)
            {
                int code = prizes[i];
                // Deduplication only runs while reserve codes remain. Once seek reaches the end,
                // later slots keep whatever role they have, duplicates included.
                if (seek < num)
                {
                    string role = table.GetRole(code);
                    if (div.Contains(role))
                    {
                        // Scans forward from seek for the first code whose role is not yet in this
                        // tier. seek is never rewound, so each reserve position is examined at
                        // most once per call. If no such code is found, the duplicate stays.
                        while (seek < num)
                        {
                            int srci = seek++;
                            int scode = codes[srci];
                            string srole = table.GetRole(scode);
                            if (!div.Contains(srole))
                            {
                                // Example: a tier of 2 with codes [5,2,7] whose roles are A,A,B.
                                // Slot 1 holds 2 (role A, a duplicate), and the scan finds 7 at
                                // index 2. After the swap, codes is [5,7,2], and prizes is changed
                                // the same way.
                                codes[i] = scode;
                                codes[srci] = code;

                                prizes[i] = scode;
                                // The reserve index can lie past the winning prefix, where prizes
                                // has no slot; then only codes receives the displaced code.
                                if (srci < prizes.Length)
                                {
                                    prizes[srci] = code;
                                }

                                code = scode;
                                role = srole;
                                break;
                            }
                        }
                    }

                    // Added even when no replacement was found; the HashSet ignores the repeat.
                    div.Add(role);
                }

                // The slot's role comes from table.Take on the final code, after any swap.
                roles[i] = table.Take(code);
            }
        }

        /// <summary>
        /// Mails one tier's reward. rank is the zero-based tier used to index
        /// CommonConfig.LuckyCodePrizes and the mail key, while the reward config is looked up with
        /// rank + 1. seek is shared across the four calls, so each tier takes the next consecutive
        /// entries of the prize arrays. If the category is missing, nothing is sent and seek does
        /// not advance.
        /// </summary>
        private void SendBonus(ZoneLuckyCodePrize prize, char[] ciphertext, int stage, long time, int rank, ref int seek)
        {
            RankBonusConfigCategory category = Config.GetCategory2<RankBonusConfigCategory>();
            if (null != category)
            {
                int[] codes = Domain.Prize.Codes;
                string[] roles = Domain.Prize.Roles;

                RankBonusConfig config = category.GetRankBonus(rank + 1);

                int num = roles.Length;
                int qty = CommonConfig.LuckyCodePrizes[rank];
                // Stops at the end of the winner list, so when fewer codes were exchanged than
                // there are prize slots, the lower tiers get fewer mails or none.
                while (seek < num && qty-- > 0)
                {
                    int index = seek++;
                    int code = codes[index];
                    string role = roles[index];
                    // The readable form of the code is used only in the log line below.
                    string human = ThemeLuckyCodeConfig.Format(ciphertext, code);

                    MailComponentSystem.Post(Mail.Personal.Create(MailTitle,
                        App.ToLocalize("Mail_LuckyCodeRankContent", stage, Name, $"CLCRank_{rank}"), null)
                        .SetAttach(config.GetBonusList(), Name)
                        .SetSendTime(time), role);

                    Log.EventYellow($"战区主题活动({Name}/{ID}) 第{stage}期获得{rank}档奖励玩家：{role}-{code}-{human}");
                }
            }
        }

        /// <summary>
        /// 触发回调
        /// </summary>
        /// <param name="timer"></param>
        private void OnTimer(ChainTimer timer)
        {
            // A stage of 0 or less falls to the else branch, which records the timer's start time
            // as the profile version.
            int stage = ThemeLuckyCodeState.GetStage(timer.State);
            if (stage > 0)
            {
                switch (ThemeLuckyCodeState.GetState(timer.State))
                {
                    case ThemeLuckyCodeState.Exchange:
                        // 开启兑换，清理列表
                        Domain.Profile.IdGenerator = 0;
                        Domain.Table.Clear();

                        Domain.Prize.Clear();

                        Log.EventYellow($"战区主题活动({Name}/{ID}) 第{stage}期开启兑换");
                        break;
                    case ThemeLuckyCodeState.Balance:
                        // 执行结算：抽取奖励
                        Domain.Prize.Clear();

                        // Each exchange increments IdGenerator once, so it equals the number of
                        // codes handed out this period.
                        int count = Domain.Profile.IdGenerator;
                        if (count > 0)
                        {
                            // 填充id转发送到战区服的数组
                            int[] codes = new int[count];
                            for (int i = 0; i < count; i++)
                            {
                                codes[i] = i + 1;
                            }

                            int[] nums = CommonConfig.LuckyCodePrizes;
                            int sum = nums.Sum();

                            // 只洗牌部分
                            int te = Math.Min(sum * 2, count);
                            // Only the positions below te = min(2 × prize total, count) are
                            // shuffled. Each one swaps with a random position from i up to count,
                            // a partial Fisher–Yates shuffle. Example: prizes summing to 10 with
                            // 500 codes shuffle 20 positions, and the extra 10 give Select a
                            // random reserve for role swaps.
                            for (int i = 0; i < te; i++)
                            {
                                int p = RandomX.I.Next(i, count);
                                (codes[i], codes[p]) = (codes[p], codes[i]);
                            }

                            // 中奖列表
                            int seek = 0;
                            ZoneLuckyCodePrize prize = Domain.Prize;
                            ZoneLuckyCodeTable table = Domain.Table;

                            // Take(sum) yields fewer entries when count is below the tier total,
                            // so winCodes and winRoles have min(sum, count) slots.
                            int[] winCodes = codes.Take(sum).ToArray();
                            string[] winRoles = new string[winCodes.Length];

                            int num = nums[0];
                            Select(table, codes, winCodes, winRoles, seek, num);

                            // Each later tier runs only while codes remain past the tiers already
                            // filled. Four tiers are read from nums.
                            seek += num;
                            if (seek < count)
                            {
                                num = nums[1];
                                Select(table, codes, winCodes, winRoles, seek, num);

                                seek += num;
                                if (seek < count)
                                {
                                    num = nums[2];
                                    Select(table, codes, winCodes, winRoles, seek, num);

                                    seek += num;
                                    if (seek < count)
                                    {
                                        num = nums[3];
                                        Select(table, codes, winCodes, winRoles, seek, num);
                                    }
                                }
                            }

                            // 结算展示的数据
                            prize.Roles = winRoles;
                            // Both arrays share tier order and index, which SendBonus,
                            // ResolveAsync and the board all rely on.
                            prize.Codes = winCodes;

                            Log.EventYellow($"战区主题活动({Name}/{ID}) 第{stage}期获奖号码：{string.Join(',', winCodes)}");
                            // 结束结算
                        }

                        Log.EventYellow($"战区主题活动({Name}/{ID}) 第{stage}期完成结算");
                        break;
                    case ThemeLuckyCodeState.Display:
                    {
                        // 显示结算结果、发放邮件奖励
                        ZoneLuckyCodePrize prize = Domain.Prize;
                        string[] roles = prize.Roles;
                        // Only Balance assigns Roles, and only when codes were exchanged;
                        // otherwise nothing is archived or mailed.
                        if (roles != null)
                        {
                            // 保存到历史排行榜
                            Domain.Board.SetCodes(stage, prize.Codes);
                            Domain.Board.SetRoles(stage, roles);

                            int seek = 0;

                            // Mails are stamped with the timer's node time. The code table is
                            // built from the time of this stage's prepare state and serves only to
                            // format codes for the log.
                            long time = timer.GetNodeTime();
                            // 发放奖励邮件
                            char[] ciphertext = ThemeLuckyCodeConfig.GetTable(
                                timer.GetStateTime(ThemeLuckyCodeState.GetPrepareState(stage)));
                            // These calls must run in tier order because seek carries over between
                            // them. Afterwards seek counts the winner entries mailed.
                            SendBonus(prize, ciphertext, stage, time, 0, ref seek);
                            SendBonus(prize, ciphertext, stage, time, 1, ref seek);
                            SendBonus(prize, ciphertext, stage, time, 2, ref seek);
                            SendBonus(prize, ciphertext, stage, time, 3, ref seek);

                            // 如果兑换玩家不是全部中奖则发送兑换奖励
                            if (seek < Domain.Profile.IdGenerator)
                            {
                                RankBonusConfig config = Config.GetCategory2<RankBonusConfigCategory>()?.GetRankBonus(5);
                                if (null != config)
                                {
                                    int index = 0;
                                    // Counts entries per role across every table row, winners
                                    // included, until GetRow returns null. A role holding three
                                    // codes gets the first bonus of the rank 5 config at three
                                    // times its amount.
                                    Dictionary<string, int> mapping = new Dictionary<string, int>();
                                    ZoneLuckyCodeTable table = Domain.Table;
                                    while (true)
                                    {
                                        List<string> line = table.GetRow(index++);
                                        if (null == line)
                                            break;

                                        foreach (string role in line)
                                        {
                                            if (!string.IsNullOrEmpty(role))
                                                mapping.AddValue(role, 1);
                                        }
                                    }

                                    BonusInfo first = config.GetFirstBonus();
                                    foreach (var pair in mapping)
                                    {
                                        string content = App.ToLocalize("Mail_LuckyCodeJoinContent", stage, Name, pair.Value);
                                        BonusInfo info = BonusInfo.Build(first.ClassId, first.Amount * pair.Value, 0);
                                        
                                        MailComponentSystem.Post(Mail.Personal.Create(MailTitle, content, null)
                                            .SetAttach(info, Name)
                                            .SetSendTime(time), pair.Key);
                                    }
                                }
                            }
                        }

                        // The table is cleared only after the counting above has read it. Prize is
                        // kept so the display command can still serve results.
                        Domain.Table.Clear();

                        Log.EventYellow($"战区主题活动({Name}/{ID}) 第{stage}期进行展示");
                        break;
                    }
                }
            }
            else
            {
                // Outside a stage, the timer's start time becomes the profile version that
                // StartTimer compares with StartTime.
                Domain.Profile.Version = timer.StartTime;
            }

            // Saved on every callback so that StartTimer can restart the timer at this state.
            Domain.Profile.State = timer.State;
        }

        /// <summary>
        /// Builds the ranked list shown to players. FillMembers assigns tiers 0 to 3 in the same
        /// consecutive order used at Balance, with Score holding the code. One batch figure lookup
        /// keyed by Guid then fills name, icon, frame, title, power and dist.
        /// </summary>
        private async ETTask<RankMember[]> ResolveAsync(string[] roles, int[] codes)
        {
            int seek = 0;
            RankMember[] members = new RankMember[roles.Length];

            int[] nums = CommonConfig.LuckyCodePrizes;
            FillMembers(members, roles, codes, 0, nums[0], ref seek);
            FillMembers(members, roles, codes, 1, nums[1], ref seek);
            FillMembers(members, roles, codes, 2, nums[2], ref seek);
            FillMembers(members, roles, codes, 3, nums[3], ref seek);
            await Api.Figure.ResolveAsync(members, v => v.Guid, (member, figure) =>
            {
                member.Name = figure.QueryString("n", null);
                member.Icon = figure.QueryInt("ic", 0);
                member.Frame = figure.QueryLong("hf", 0);
                member.Title = figure.QueryLong("tl", 0);
                member.Power = figure.QueryLong("mpw", 0);
                member.Dist = figure.QueryInt("dist", 0);
            });
            return members;
        }

        /// <summary>
        /// 填充指定档位的中奖成员
        /// </summary>
        /// <param name="members"></param>
        /// <param name="roles"></param>
        /// <param name="codes"></param>
        /// <param name="rank"></param>
        /// <param name="num"></param>
        /// <param name="seek"></param>
        private static void FillMembers(RankMember[] members, string[] roles, int[] codes, int rank, int num, ref int seek)
        {
            // Stops at the array end. As in SendBonus, seek is shared, so each call continues
            // after the previous tier.
            int count = members.Length;
            while (seek < count && num-- > 0)
            {
                int index = seek++;
                members[index] = new RankMember() {Rank = rank, Guid = roles[index], Score = codes[index]};
            }
        }

        /// <summary>
        /// 兑换主题券
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public DData CMD_G2CS_ZONE_LUCKY_CODE_EXCHANGE(DData args)
        {
            // Codes are only issued in the Exchange phase; m_Timer must already have been set by
            // StartTimer.
            if (ThemeLuckyCodeState.GetState(m_Timer.State) != ThemeLuckyCodeState.Exchange)
            {
                return ResponseUtil.CommonError("Theme_LuckyCode_Expired");
            }

            string role = RadixHelper.UID(args.QueryLong("role"));
            // Pre-increment makes codes 1-based and unique within a period, matching the 1..count
            // array built at Balance.
            int code = ++Domain.Profile.IdGenerator;
            Domain.Table.AddRole(code, role);

            return new DData("value", code);
        }

        /// <summary>
        /// 获取上期中奖数据
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public async ETTask<DData> CMD_G2CS_ZONE_LUCKY_CODE_DISPLAY(DData args)
        {
            // Results are served only in the Display phase; the next Exchange phase clears the
            // prize.
            if (ThemeLuckyCodeState.GetState(m_Timer.State) != ThemeLuckyCodeState.Display)
            {
                return ResponseUtil.CommonError("");
            }

            int[] codes = Domain.Prize.Codes;
            if (null != codes)
            {
                string[] roles = Domain.Prize.Roles;
                RankMember[] members = await ResolveAsync(roles, codes);
                return new DData("list", members);
            }

            // With no draw result, the reply is plain success with no list.
            return ResponseUtil.Success;
        }

        /// <summary>
        /// 获取历史中奖数据
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public async ETTask<DData> CMD_G2CS_ZONE_LUCKY_CODE_BOARD(DData args)
        {
            // round is the stage number under which Display archived codes and roles; an unknown
            // round returns plain success.
            int round = args.QueryInt("round");
            string[] roles = Domain.Board.GetRoles(round);
            if (null != roles)
            {
                int[] codes = Domain.Board.GetCodes(round);
                RankMember[] members = await ResolveAsync(roles, codes);
                return new DData("list", members);
            }

            return ResponseUtil.Success;
        }
    }
}
