/*
 * Checks whether a player's request in a time-limited theme activity may go ahead. Each Check
 * method takes the ThemeComponent extension receiver, the role and the typed activity object, and
 * runs its guards in a fixed order. It returns null when every guard passes, or a non-null string
 * at the first guard that fails: usually an ErrorCode constant, sometimes string.Empty. Guards
 * read activity counters (BuyTimes, JoinTimes, Step, ProgValue fields) and config categories, and
 * ask the role about affordability through CheckDiamond and CheckCostX. The last region adds
 * static helpers that map watermelon prop types 1 and 2 onto their own use and purchase counters.
 */
using System.Linq;
using ETModel;

namespace ETHotfix
{
    public static partial class ThemeComponentSystem
    {

        /// <summary>
        /// Gates entry to a carnival chapter: theme.ProgValue2 is treated as the id of the next
        /// chapter. Replaying a lower level fails only when that next chapter is not marked
        /// repeatable. For example, with ProgValue2 = 5 and level = 3, a chapter 5 whose Repeat is
        /// not true gives Activity_NoRepeatChapter, while level 5 or 6 passes.
        /// </summary>
        public static string CheckCarnivalDungeonStart(this ThemeComponent self, Role role, CarnivalDungeon theme, int level)
        {
            if (theme == null || theme.IsExpired())
            {
                return ErrorCode.Activity_Over;
            }
            ThemesConfig config = theme.GetConfig();
            // The chapter table comes from the activity's own ThemesConfig through GetCategory2,
            // so each carnival instance resolves chapters against its own config.
            ThemeChapterConfigCategory category = config.GetCategory2<ThemeChapterConfigCategory>();
            int next = theme.ProgValue2;
            ThemeChapterConfig chapter = category.GetConfig(next);
            // An unknown next-chapter id yields string.Empty rather than a named error code, and
            // the repeat rule is never reached.
            if(chapter == null)
            {
                return string.Empty;                
            }
            // The Repeat flag read here belongs to chapter `next`, not to `level`. Anything other
            // than true counts as non-repeatable.
            if (next > level && chapter.Repeat != true)
            {
                return ErrorCode.Activity_NoRepeatChapter;
            }
            return null;
        }

        /// <summary>
        /// Validates a Halloween draw of `num` pulls. Non-positive counts stop with string.Empty.
        /// Otherwise the result of the role's cost check for `num` units of the activity's
        /// configured item is returned unchanged.
        /// </summary>
        public static string CheckHalloweenDraw(this ThemeComponent self, Role role, HalloweenDraw theme, int num)
        {
            if (theme == null || theme.IsExpired())
            {
                return ErrorCode.Activity_Over;
            }
            if (num <= 0)
            {
                return string.Empty;
            }
            ThemesConfig config = theme.GetConfig();
            return role.CheckCostX(config.GetItem(), num);
        }

        /// <summary>
        /// Validates buying extra boss-relay attempts: a hard cap of 3 purchases in total at 200
        /// diamonds each.
        /// </summary>
        public static string CheckBossRelayBuy(this ThemeComponent self, Role role, BossRelayBattle theme, int times = 1)
        {
            if (theme == null || theme.IsExpired())
            {
                return ErrorCode.Activity_Over;
            }
            // Rejecting zero or negative counts first keeps the quota comparison and the diamond
            // cost below meaningful.
            if (times <= 0)
            {
                return ErrorCode.Data_Error;
            }
            // Remaining quota is 3 minus the purchases already made. With BuyTimes = 2, only 1
            // remains, so times = 2 fails while times = 1 passes at a cost of 200.
            if (times > 3 - theme.BuyTimes)
            {
                return ErrorCode.Activity_NoBuyTimes;
            }
            int cost = times * 200;// 购买单次200钻
            if (!role.CheckDiamond(cost))
            {
                return ErrorCode.NotEnough_Diamond;
            }
            return null;
        }

        /// <summary>
        /// Allows a boss-relay battle only while JoinTimes is below the cap reported by
        /// GetMaxTimes.
        /// </summary>
        public static string CheckBossRelayBattle(this ThemeComponent self, Role role, BossRelayBattle theme)
        {
            if (theme == null || theme.IsExpired())
            {
                return ErrorCode.Activity_Over;
            }
            if (theme.JoinTimes >= theme.GetMaxTimes())
            {
                return ErrorCode.Activity_NoTimes;
            }
            return null;
        }

        /// <summary>
        /// 活动处于可挑战的阶段（排行调度器的规则）
        /// </summary>
        public static string CheckJoinTime(this ThemeComponent self, int id)
        {
            var handler = self.GetRankHandler(id);
            // A missing rank handler is treated the same as a handler whose rule check fails.
            if (handler == null || !handler.CheckRule())
            {
                return ErrorCode.Activity_NoOpen;
            }
            return null;
        }

        /// <summary>
        /// Validates claiming lucky-code task reward `index`. The order matters: an already-claimed
        /// or unknown index stops with string.Empty before the join limit and task completion are
        /// examined.
        /// </summary>
        public static string CheckLuckyCodeExchange(this ThemeComponent self, Role role, ThemeLuckyCode theme, int index)
        {
            if (theme == null || theme.IsExpired())
            {
                return ErrorCode.Activity_Over;
            }
            // The claimed check runs before the config lookup, so a reward already taken never
            // reaches the later checks.
            if (theme.IsTaskBonused(index))
            {
                return string.Empty;
            }
            var config = theme.GetTaskConfig(index);
            if (config == null)
            {
                return string.Empty;
            }
            // CanJoin gates the claim even when the task itself is finished.
            if (!theme.CanJoin())
            {
                return ErrorCode.Theme_LuckyCode_Limit;
            }
            if (!theme.IsTaskFinish(index))
            {
                return ErrorCode.Activity_NotFinish;
            }
            return null;
        }
        

        /// <summary>
        /// Validates selecting or deselecting wish reward `id`. A reward still behind a charge lock
        /// fails first. A reward whose config has HasLock set cannot be changed. Adding a new
        /// selection needs a free slot.
        /// </summary>
        public static string CheckIceSnowWish(this ThemeComponent self, Role role, IceSnowWish theme, int id)
        {
            if (theme == null || theme.IsExpired())
            {
                return ErrorCode.Activity_Over;
            }
            if (theme.CheckBonusLock(id))
            {
                return ErrorCode.Theme_IceSnow_ChargeUnlock;
            }
            bool lockFlag = false;
            var ctg = theme.GetCategory();
            var config = ctg.Get(id);
            // The category can hold either IceSnowWishConfig or HalloweenWishConfig entries. Any
            // other type, or a null lookup, matches no case and leaves lockFlag false.
            switch (config)
            {
                case IceSnowWishConfig snow: lockFlag = snow.HasLock; break;
                case HalloweenWishConfig halloween: lockFlag = halloween.HasLock; break;
            }
            if (lockFlag)
            {
                return ErrorCode.Theme_IceSnow_CantCancel;
            }
            // Only ids not yet selected count against the slot limit, so deselecting always gets
            // past this check. Example: with 3 slots and 3 already selected, a new id gives
            // NoSelectCount, while an already selected id passes.
            if(!theme.CheckBonusSelect(id) && theme.GetSelectBonusCount()<=theme.GetSelectedCount())
            {
                return ErrorCode.Theme_IceSnow_NoSelectCount;                
            }
            return null;
        }

        /// <summary>
        /// Finds unitId in CommonConfig.DodgeBallHero and returns the data array matching its
        /// position: position 0, 1 and 2 map to DodgeBallHero1, DodgeBallHero2 and DodgeBallHero3.
        /// A unit found at position 3 or later, or not found at all, ends the loop and yields null.
        /// </summary>
        public static float[] GetDoDgeUnitData(this ThemeComponent self,int unitId)
        {
            for (int i = 0; i < CommonConfig.DodgeBallHero.Length; i++)
            {
                if (CommonConfig.DodgeBallHero[i] == unitId)
                {
                    if (i == 0)
                    {
                        return CommonConfig.DodgeBallHero1;
                    }
                    if (i == 1)
                    {
                        return CommonConfig.DodgeBallHero2;
                    }
                    if(i == 2)
                    {
                        return CommonConfig.DodgeBallHero3;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Dodge-ball purchase check: at most 10 purchases, 50 diamonds each, and only before the
        /// join deadline.
        /// </summary>
        public static string CheckDodgeBallBuy(this ThemeComponent self, Role role, DodgeBall theme, int times)
        {
            if (theme == null || theme.IsExpired())
            {
                return ErrorCode.Activity_Over;
            }
            if (times <= 0)
            {
                return ErrorCode.Data_Error;
            }
            // GetJoinLimitTime can come before expiry, so purchases close while the activity is
            // still running.
            if (DateMgr.Game.Now >= theme.GetJoinLimitTime())
            {
                return ErrorCode.Activity_OutTime;
            }
            // Example: BuyTimes = 7 leaves 3. times = 3 passes and costs 150 diamonds, while times
            // = 4 gives NoBuyTimes.
            if (times > 10 - theme.BuyTimes)
            {
                return ErrorCode.Activity_NoBuyTimes;
            }
            int cost = times * 50;// 购买单次50钻
            if (!role.CheckDiamond(cost))
            {
                return ErrorCode.NotEnough_Diamond;
            }
            return null;
        }

        /// <summary>
        /// Validates starting a dodge-ball game with hero slot `no`, a zero-based position in
        /// CommonConfig.DodgeBallHero that GetDoDgeUnitData can resolve.
        /// </summary>
        public static string CheckDodgeBallStart(this ThemeComponent self, Role role, DodgeBall theme, int no)
        {
            if (theme == null || theme.IsExpired())
            {
                return ErrorCode.Activity_Over;
            }
            if (DateMgr.Game.Now >= theme.GetJoinLimitTime())
            {
                return ErrorCode.Activity_OutTime;
            }
            // An out-of-range slot reuses the ice-snow game selection error code.
            if (no < 0 || no >= CommonConfig.DodgeBallHero.Length)
            {
                return ErrorCode.Theme_IceSnow_Game_Select;
            }
            if (theme.JoinTimes >= theme.GetMaxTimes())
            {
                return ErrorCode.Activity_NoTimes;
            }
            return null;
        }

        /// <summary>
        /// Same draw rule as the Halloween and spring-outing checks, but it takes any Theme:
        /// positive count, then the cost of `num` units of the configured item.
        /// </summary>
        public static string CheckIceSnowDraw(this ThemeComponent self, Role role, Theme theme, int num)
        {
            if (theme == null || theme.IsExpired())
            {
                return ErrorCode.Activity_Over;
            }
            if (num <= 0)
            {
                return string.Empty;
            }
            ThemesConfig config = theme.GetConfig();
            return role.CheckCostX(config.GetItem(), num);
        }

        /// <summary>
        /// Refreshing a snow-house task is refused once the task is finished or its reward is
        /// already claimed. The finished check is tested first.
        /// </summary>
        public static string CheckIceSnowHouseTaskRefresh(this ThemeComponent self, Role role, Theme theme, int taskId)
        {
            if (theme == null || theme.IsExpired())
            {
                return ErrorCode.Activity_Over;
            }
            if (theme.IsTaskFinish(taskId))
            {
                return ErrorCode.Task_Finished;
            }
            if (theme.IsBonused(taskId))
            {
                return ErrorCode.Activity_Bonused;
            }
            return null;
        }

        /// <summary>
        /// The snow-house payout stays locked until ProgValue is positive or the stored Diamond
        /// reaches 20000. Once unlocked, it still needs a positive balance.
        /// </summary>
        public static string CheckIceSnowHouseReceive(this ThemeComponent self, Role role, IceSnowHouse theme)
        {
            if (theme == null || theme.IsExpired())
            {
                return ErrorCode.Activity_Over;
            }
            // Example: ProgValue = 0 with Diamond = 15000 gives House_Lock, and Diamond = 20000
            // passes. ProgValue = 1 with Diamond = 0 passes the lock but gives House_Empty below.
            if (theme.ProgValue <= 0 && theme.Diamond < 20000)
            {
                return ErrorCode.Theme_IceSnow_House_Lock;
            }
            if (theme.Diamond <= 0)
            {
                return ErrorCode.Theme_IceSnow_House_Empty;
            }
            return null;
        }

        public static string CheckSpringOutingDraw(this ThemeComponent self, Role role, Theme theme, int num)
        {
            if (theme == null || theme.IsExpired())
            {
                return ErrorCode.Activity_Over;
            }
            if (num <= 0)
            {
                return string.Empty;
            }
            ThemesConfig config = theme.GetConfig();
            return role.CheckCostX(config.GetItem(), num);
        }

        /// <summary>
        /// Spring-outing counterpart of the ice-snow wish check. It reuses the ice-snow error codes
        /// and reads the config only as SpringOutingWishConfig.
        /// </summary>
        public static string CheckSpringOutingWish(this ThemeComponent self, Role role, SpringOutingWish theme, int id)
        {
            if (theme == null || theme.IsExpired())
            {
                return ErrorCode.Activity_Over;
            }
            if (theme.CheckBonusLock(id))
            {
                return ErrorCode.Theme_IceSnow_ChargeUnlock;
            }
            var ctg = theme.GetCategory();
            var config = ctg.Get(id) as SpringOutingWishConfig;
            if (config.HasLock)
            {
                return ErrorCode.Theme_IceSnow_CantCancel;
            }
            // A new selection needs a free slot. Ids already selected pass, so they can be toggled
            // off.
            if (!theme.CheckBonusSelect(id) && theme.GetSelectBonusCount() <= theme.GetSelectedCount())
            {
                return ErrorCode.Theme_IceSnow_NoSelectCount;
            }
            return null;
        }

        /// <summary>
        /// Paper-kite purchase check with the shared rule: positive count, before the join
        /// deadline, at most 10 purchases in total, 50 diamonds each.
        /// </summary>
        public static string CheckPaperKiteBuy(this ThemeComponent self, Role role, PaperKite theme, int times)
        {
            if (theme == null || theme.IsExpired())
            {
                return ErrorCode.Activity_Over;
            }
            if (times <= 0)
            {
                return ErrorCode.Data_Error;
            }
            if (DateMgr.Game.Now >= theme.GetJoinLimitTime())
            {
                return ErrorCode.Activity_OutTime;
            }
            if (times > 10 - theme.BuyTimes)
            {
                return ErrorCode.Activity_NoBuyTimes;
            } 
            int cost = times * 50;// 购买单次50钻
            if (!role.CheckDiamond(cost))
            {
                return ErrorCode.NotEnough_Diamond;
            }
            return null;
        }

        /// <summary>
        /// A paper-kite game can start only before the join deadline and while JoinTimes is below
        /// GetMaxTimes.
        /// </summary>
        public static string CheckPaperKiteStart(this ThemeComponent self, Role role, PaperKite theme)
        {
            if (theme == null || theme.IsExpired())
            {
                return ErrorCode.Activity_Over;
            }
            if (DateMgr.Game.Now >= theme.GetJoinLimitTime())
            {
                return ErrorCode.Activity_OutTime;
            }
            if (theme.JoinTimes >= theme.GetMaxTimes())
            {
                return ErrorCode.Activity_NoTimes;
            }
            return null;
        }

        /// <summary>
        /// Validates a market draw paid in the token item the player has set in DrawToken. An unset
        /// token fails before the count is looked at.
        /// </summary>
        public static string CheckMarketDraw(this ThemeComponent self, Role role, MarketDraw theme, int num)
        {
            if (theme == null || theme.IsExpired())
            {
                return ErrorCode.Activity_Over;
            }
            if (theme.DrawToken <= 0)
            {
                return ErrorCode.Theme_MarketDraw_Empty;
            }
            if (num <= 0)
            {
                return string.Empty;
            }
            ThemesConfig config = theme.GetConfig();
            // The chosen token must be one of the activity's configured items. Otherwise a token
            // id could be used to pay with an item that is not in the config's list.
            if (!ListHelper.Contains(config.GetItems(), theme.DrawToken))
            {
                return ErrorCode.Data_Error;
            }
            // The cost is charged in the chosen token, not in config.GetItem().
            return role.CheckCostX(theme.DrawToken, num);
        }

        /// <summary>
        /// Switching the market token checks only that the role can pay one unit of `item`. Whether
        /// `item` belongs to the activity is not checked here.
        /// </summary>
        public static string CheckMarketChange(this ThemeComponent self, Role role, MarketDraw theme, int item)
        {
            if (theme == null || theme.IsExpired())
            {
                return ErrorCode.Activity_Over;
            }
            return role.CheckCostX(item, 1);
        }

        /// <summary>
        /// Validates buying `num` units of market exchange entry `no`. Per-entry purchases are
        /// capped by the config's Cond, and each unit costs the config's "Diamond" value in item
        /// 1002.
        /// </summary>
        public static string CheckMarketExchange(this ThemeComponent self, Role role, MarketDraw theme, int no, int num)
        {
            if (theme == null || theme.IsExpired())
            {
                return ErrorCode.Activity_Over;
            }
            ThemeConfigCategory ctg = theme.GetCategory();
            // Entries are looked up with a second key of 0. A missing entry gives Data_Error
            // before any count is read.
            ThemeConfig config = ctg.GetConfig(no, 0);
            if (config == null)
            {
                return ErrorCode.Data_Error;
            }
            int times = theme.GetExchangeTimes(no);
            // Example: Cond = 5 with 3 already exchanged means num = 3 gives CountLimit (6 > 5),
            // while num = 2 passes. With Diamond = 100, that costs 200.
            if (times + num > config.Cond)
            {
                return ErrorCode.Theme_MarketDraw_CountLimit;
            }
            return role.CheckCostX(1002, num * config.QueryInt("Diamond"));
        }

        /// <summary>
        /// Mid-autumn stacking can start while JoinTimes is below GetMaxTimes. Unlike the other
        /// minigames, no join-deadline check is done.
        /// </summary>
        public static string CheckMidAutumnStackStart(this ThemeComponent self, Role role, MidAutumnStack theme)
        {
            if (theme == null || theme.IsExpired())
            {
                return ErrorCode.Activity_Over;
            }
            if (theme.JoinTimes >= theme.GetMaxTimes())
            {
                return ErrorCode.Activity_NoTimes;
            }
            return null;
        }

        /// <summary>
        /// Mid-autumn purchases close 3 × 3600 = 10800 time units before EndTime instead of at
        /// GetJoinLimitTime. The cap is 10 purchases at 50 diamonds each.
        /// </summary>
        public static string CheckMidAutumnStackBuy(this ThemeComponent self, Role role, MidAutumnStack theme, int times)
        {
            if (theme == null || theme.IsExpired())
            {
                return ErrorCode.Activity_Over;
            }
            if (DateMgr.Game.Now >= theme.EndTime - 3 * 3600)
            {
                return ErrorCode.Activity_OutTime;
            }
            // Non-positive counts share the NoBuyTimes code here, not Data_Error.
            if (times <= 0 || times > 10 - theme.BuyTimes)
            {
                return ErrorCode.Activity_NoBuyTimes;
            }
            if (!role.CheckDiamond(times * 50))
            {
                return ErrorCode.NotEnough_Diamond;
            }
            return null;
        }

        /// <summary>
        /// Validates a rally puzzle attempt: a board of 25 rewards counted by TotalBonused. Once
        /// all 25 are claimed, no further attempt is allowed. Otherwise the role must afford the
        /// fixed per-attempt cost.
        /// </summary>
        public static string CheckRallyPuzzle(this ThemeComponent self, Role role, Theme theme)
        {
            if (theme == null || theme.IsExpired())
            {
                return ErrorCode.Activity_Over;
            }
            int total = 25;
            int count = theme.TotalBonused(total);
            if (count >= total)
            {
                return ErrorCode.Activity_AllBonused;
            }
            ThemesConfig config = theme.GetConfig();
            return role.CheckCostX(config.GetItem(), 100);//RallyPuzzleConfig配置写死100
        }

        /// <summary>
        /// The favoured target must have a shape config keyed by this activity's ID and the target.
        /// Otherwise Rally_Draw_Empty is returned.
        /// </summary>
        public static string CheckRallyDrawFavor(this ThemeComponent self, Role role, Theme theme, int target)
        {
            if (theme == null || theme.IsExpired())
            {
                return ErrorCode.Activity_Over;
            }
            var config = RallyShapeConfigCategory.Instance.GetConfig(theme.ID, target);
            if (config == null)
            {
                return ErrorCode.Rally_Draw_Empty;
            }
            return null;
        }

        /// <summary>
        /// A rally draw needs a positive count, a positive ProgValue3 and enough of the configured
        /// item. The ProgValue3 check comes before the cost check.
        /// </summary>
        public static string CheckRallyDraw(this ThemeComponent self, Role role, Theme theme, int num)
        {
            if (theme == null || theme.IsExpired())
            {
                return ErrorCode.Activity_Over;
            }
            if (num <= 0)
            {
                return string.Empty;
            }
            if (theme.ProgValue3 <= 0)
            {
                return ErrorCode.Rally_Draw_Empty;
            }
            ThemesConfig config = theme.GetConfig();
            return role.CheckCostX(config.GetItem(), num);
        }

        /// <summary>
        /// Validates a bet on horse `no` in rally-rush round `round`. Rounds are 1–30 and horses
        /// 1–8, and the bet must come before the timer reaches the state for that round. Re-sending
        /// the same bet passes without a coin check. A different existing bet is refused. A first
        /// bet needs coins.
        /// </summary>
        public static string CheckRallyRushBet(this ThemeComponent self, Role role, RallyRush theme, ChainTimer timer, int round, int no)
        {
            if (theme == null || theme.IsExpired())
            {
                return ErrorCode.Activity_Over;
            }
            if (round <= 0 || round > 30)
            {
                return ErrorCode.Rally_Rush_Timeout;
            }
            if (no <= 0 || no > 8)
            {
                return string.Empty;
            }
            // The timer is compared with the state computed for the requested round, so betting on
            // the current or an earlier round gives string.Empty.
            if (timer.IsGreaterOrEqual(RallyRushState.GetRoundState(round)))
            {
                return string.Empty;
            }
            int betting = theme.GetBetting(round);
            // Example: with horse 3 already backed in round 5, no = 3 returns null, while no = 4
            // gives Bet_Limit.
            if (betting == no)
            {
                return null;
            }
            if (betting > 0)
            {
                return ErrorCode.Rally_Rush_Bet_Limit;
            }
            if (!theme.HasBetCoin())
            {
                return ErrorCode.Rally_Rush_Coin_NotEnough;
            }
            return null;
        }

        /// <summary>
        /// Validates a batch of rally-rush bets: 4 ints packed into a FragmentArray32 and read back
        /// as one horse (0–8) per round 1–30. The number of non-zero picks must not exceed daily
        /// times plus total bet coin. Rounds already reached by the timer must match the bets on
        /// record.
        /// </summary>
        public static string CheckRallyRushEasy(this ThemeComponent self, Role role, RallyRush theme, ChainTimer timer, int[] votes)
        {
            if (theme == null || theme.IsExpired())
            {
                return ErrorCode.Activity_Over;
            }
            // Only an array of exactly 4 ints is accepted. Null or any other length gives
            // string.Empty.
            if (votes == null || votes.Length != 4)
            {
                return string.Empty;
            }
            FragmentArray32 array = new FragmentArray32(votes, 4);
            int no = array.GetNonZeroCount();
            int totalCoin = theme.DailyTimes + theme.GetTotalBetCoin();
            if (no > totalCoin)
            {
                return ErrorCode.Rally_Rush_Coin_NotEnough;
            }
            // `state` is the last round the timer has reached. At 30 every round is done, so no
            // batch is accepted.
            int state = RallyRushState.GetRound(timer.State);
            if (state >= 30)
            {
                return ErrorCode.Rally_Rush_AllDone;
            }
            int count = 0;
            // Rounds up to `state` are compared with GetBetting. Past `state`, the loop stops as
            // soon as it has counted as many non-zero picks as GetNonZeroCount returned, so
            // entries after the break are not examined.
            for (int i = 1; i <= 30; ++i)
            {
                int value = array.Get(i);
                // Any pick outside 0–8 that is reached by the loop gives string.Empty.
                if (value < 0 || value > 8)
                {
                    return string.Empty;
                }
                if (value > 0)
                {
                    count++;
                }
                if (i <= state)
                {
                    // Example: with state = 3 and bets on record of 2, 0 and 5 for rounds 1–3, the
                    // batch must carry exactly 2, 0 and 5 there. Otherwise Rally_Rush_Expired is
                    // returned.
                    if (theme.GetBetting(i) != value)
                    {
                        return ErrorCode.Rally_Rush_Expired;
                    }
                }
                else if (count >= no)
                {
                    break;
                }
            }
            return null;
        }

        /// <summary>
        /// Shared precondition of the wheel checks: the theme must be live and all three config
        /// categories (theme, wheel and wheel draw) must resolve. Otherwise Data_Error is returned.
        /// </summary>
        public static string CheckThemeWheelState(this ThemeComponent self, Role role, ThemeWheel theme)
        {
            if (theme == null || theme.IsExpired())
            {
                return ErrorCode.Activity_Over;
            }
            var config = theme.GetConfig();
            if (config.GetCategory() == null || theme.GetWheelConfigCategory() == null || theme.GetWheelDrawConfigCategory() == null)
            {
                return ErrorCode.Data_Error;
            }
            return null;
        }

        /// <summary>
        /// Validates choosing big reward `drawId` on the wheel. The draw entry must exist in the
        /// global draw table and be flagged IsBigReward. When a reward is already selected, its
        /// wheel group must resolve and drawId must not have hit its limit.
        /// </summary>
        public static string CheckThemeWheelSelectBigReward(this ThemeComponent self, Role role, ThemeWheel theme, int drawId)
        {
            string res = self.CheckThemeWheelState(role, theme);
            if (res != null)
            {
                return res;
            }
            var drawConfig = ThemeWheelDrawConfigCategory.Instance.Get(drawId);
            if (drawConfig == null || !drawConfig.IsBigReward)
            {
                return ErrorCode.Data_Error;
            }
            // When nothing is selected yet, the later group and limit checks are skipped.
            var config = theme.GetSelectedRewardConfig();
            if (config == null)
            {
                return null; // 为空选择大奖
            }
            int type = config.Type;
            int wheelId = theme.GetWheelLuck(type);
            // The wheel config is looked up by the requested draw's Group with a second key of 0.
            // A missing group gives Data_Error.
            var wheelConfig = theme.GetWheelConfigCategory().GetConfig(drawConfig.Group, 0);
            if (wheelConfig == null)
            {
                return ErrorCode.Data_Error;
            }
            if (theme.IsBigRewardLimited(drawId))
            {
                return ErrorCode.Activity_AllBonused;
            }
            return null;
        }    

        /// <summary>
        /// Validates 1–10 wheel spins. A big reward must already be selected, both its draw and
        /// wheel configs must resolve, and its limit must not be reached. The spins cost `times`
        /// units of the configured item.
        /// </summary>
        public static string CheckThemeWheelDraw(this ThemeComponent self, Role role, ThemeWheel theme, int times)
        {
            string res = self.CheckThemeWheelState(role, theme);
            if (res != null)
            {
                return res;
            }
            if (times <= 0 || times > 10)
            {
                return ErrorCode.Data_Error;
            }
            // A SelectedRewardId of zero or below means no selection, so the player must pick a
            // big reward before spinning.
            if (theme.SelectedRewardId <= 0)
            {
                return ErrorCode.Theme_Bonus_NoSelected;
            }
            var drawConfig = theme.GetSelectedRewardConfig();
            var wheelConfig = theme.GetSelectedWheelConfig();
            if(drawConfig == null || wheelConfig == null)
            {
                return ErrorCode.Data_Error;
            }
            if (theme.IsBigRewardLimited(drawConfig.Id))
            {
                return ErrorCode.Activity_AllBonused;
            }
            var config = theme.GetConfig();
            return role.CheckCostX(config.GetItem(), times);
        }

        /// <summary>
        /// Same draw rule as the other item draws: positive count, then the cost of `num` units of
        /// the configured item.
        /// </summary>
        public static string CheckValentineDraw(this ThemeComponent self, Role role, Theme theme, int num)
        {
            if (theme == null || theme.IsExpired())
            {
                return ErrorCode.Activity_Over;
            }
            if (num <= 0)
            {
                return string.Empty;
            }
            ThemesConfig config = theme.GetConfig();
            return role.CheckCostX(config.GetItem(), num);
        }

        /// <summary>
        /// A Valentine quiz can start only while more than 30 × 60 time units remain before the
        /// current step ends, and while JoinTimes is below GetMaxTimes.
        /// </summary>
        public static string CheckValentineQuestionStart(this ThemeComponent self, Role role, ValentineQuestion theme)
        {
            if (theme == null || theme.IsExpired())
            {
                return ErrorCode.Activity_Over;
            }
            ThemesConfig config = theme.GetConfig();
            long end = config.GetStepEndTime(theme);
            // Example: if the step ends 1500 units from now, left = 1500 − 1800 = −300, so
            // Activity_OutTime is returned.
            long left = end - DateMgr.Game.Now - 30 * 60;//活动开始结束前30分钟不许开始
            if(left <= 0)
            {
                return ErrorCode.Activity_OutTime;
            }
            if (theme.JoinTimes >= theme.GetMaxTimes())
            {
                return ErrorCode.Activity_NoTimes;
            }
            return null;
        }

        public static string CheckValentineQuestionVerify(this ThemeComponent self, Role role, ValentineQuestion theme, int index)
        {
            if (theme == null || theme.IsExpired())
            {
                return ErrorCode.Activity_Over;
            }
            // Verifying a question already marked finished gives string.Empty, so a single
            // question cannot be verified twice.
            if (theme.IsQuestionFinish(index))
            {
                return string.Empty;
            }
            return null;
        }

        public static string CheckValentineQuestionBalance(this ThemeComponent self, Role role, ValentineQuestion theme)
        {
            if (theme == null || theme.IsExpired())
            {
                return ErrorCode.Activity_Over;
            }
            // Once IsBalanced is set, a further settlement request gives string.Empty.
            if (theme.IsBalanced)
            {
                return string.Empty;
            }
            return null;
        }

        /// <summary>
        /// Valentine quiz purchases follow the shared 10-purchase, 50-diamond rule, except that an
        /// exhausted quota gives string.Empty instead of NoBuyTimes.
        /// </summary>
        public static string CheckValentineQuestionBuy(this ThemeComponent self, Role role, ValentineQuestion theme, int times)
        {
            if (theme == null || theme.IsExpired())
            {
                return ErrorCode.Activity_Over;
            }
            if (times <= 0)
            {
                return ErrorCode.Data_Error;
            }
            if (DateMgr.Game.Now >= theme.GetJoinLimitTime())
            {
                return ErrorCode.Activity_OutTime;
            }
            if (times > 10 - theme.BuyTimes)
            {
                return string.Empty;
            }
            int cost = times * 50;// 购买单次50钻
            if (!role.CheckDiamond(cost))
            {
                return ErrorCode.NotEnough_Diamond;
            }
            return null;
        }

        /// <summary>
        /// Yummy draws allow 1–10 pulls. Non-positive counts give NotEnough_Item, and because those
        /// are already rejected, only counts above 10 reach the string.Empty branch.
        /// </summary>
        public static string CheckYummyDraw(this ThemeComponent self, Role role, Theme theme, int times)
        {
            if(theme == null || theme.IsExpired())
            {
                return ErrorCode.Activity_Over;
            }
            if (times <= 0)
            {
                return ErrorCode.NotEnough_Item;
            }
            if(times < 1 || times > 10)
            {
                return string.Empty;
            }
            ThemesConfig config = theme.GetConfig();
            return role.CheckCostX(config.GetItem(), times);
        }

        /// <summary>
        /// Yummy flappy purchase check: positive count, before the join deadline, at most 10
        /// purchases, 50 diamonds each.
        /// </summary>
        public static string CheckYummyFlappyBuy(this ThemeComponent self, Role role, YummyFlappy theme, int times)
        {
            if (theme == null || theme.IsExpired())
            {
                return ErrorCode.Activity_Over;
            }
            if (times <= 0)
            {
                return ErrorCode.Data_Error;
            }
            if (DateMgr.Game.Now >= theme.GetJoinLimitTime())
            {
                return ErrorCode.Activity_OutTime;
            }
            if (times > 10 - theme.BuyTimes)
            {
                return ErrorCode.Activity_NoBuyTimes;
            }
            int cost = times * 50;// 购买单次50钻
            if (!role.CheckDiamond(cost))
            {
                return ErrorCode.NotEnough_Diamond;
            }
            return null;
        }

        /// <summary>
        /// Yummy flappy can start before the join deadline while JoinTimes is below GetMaxTimes.
        /// </summary>
        public static string CheckYummyFlappyStart(this ThemeComponent self, Role role, YummyFlappy theme)
        {
            if (theme == null || theme.IsExpired())
            {
                return ErrorCode.Activity_Over;
            }
            if (DateMgr.Game.Now >= theme.GetJoinLimitTime())
            {
                return ErrorCode.Activity_OutTime;
            }
            if (theme.JoinTimes >= theme.GetMaxTimes())
            {
                return ErrorCode.Activity_NoTimes;
            }
            return null;
        }

        /// <summary>
        /// Yummy synthesis purchase check with the same 10-purchase cap and 50-diamond unit price.
        /// </summary>
        public static string CheckYummySynthesisBuy(this ThemeComponent self, Role role, YummySynthesis theme, int times)
        {
            if (theme == null || theme.IsExpired())
            {
                return ErrorCode.Activity_Over;
            }
            if (times <= 0)
            {
                return ErrorCode.Data_Error;
            }
            if (DateMgr.Game.Now >= theme.GetJoinLimitTime())
            {
                return ErrorCode.Activity_OutTime;
            }
            if (times > 10 - theme.BuyTimes)
            {
                return ErrorCode.Activity_NoBuyTimes;
            }
            int cost = times * 50;// 购买单次50钻
            if (!role.CheckDiamond(cost))
            {
                return ErrorCode.NotEnough_Diamond;
            }
            return null;
        }

        /// <summary>
        /// Validates starting synthesis at `level`. Past the join deadline this returns
        /// Activity_Over, not OutTime. Level 1 and any level outside 2–3 skip the step gate.
        /// </summary>
        public static string CheckYummySynthesisStart(this ThemeComponent self, Role role, YummySynthesis theme,int level)
        {
            if (theme == null || theme.IsExpired())
            {
                return ErrorCode.Activity_Over;
            }
            if (DateMgr.Game.Now >= theme.GetJoinLimitTime())
            {
                return ErrorCode.Activity_Over;
            }
            if (level == 2 || level == 3)
            {
                // Level 2 needs Step ≥ 2 and level 3 needs Step ≥ 4. For example, Step = 3 allows
                // level 2 but refuses level 3 with Activity_OutTime.
                int gateStep = (level - 1) * 2;//等级阶段为1-2-4天
                if (theme.Step < gateStep)
                {
                    return ErrorCode.Activity_OutTime;
                }
            }
            if (theme.JoinTimes >= theme.GetMaxTimes())
            {
                return ErrorCode.Activity_NoTimes;
            }
            return null;
        }

        /// <summary>
        /// Bubble-dragon purchase check using the shared 10-purchase, 50-diamond rule.
        /// </summary>
        public static string CheckBubbleDragonBuy(this ThemeComponent self, Role role, BubbleDragon theme, int times)
        {
            if (theme == null || theme.IsExpired())
            {
                return ErrorCode.Activity_Over;
            }
            if (times <= 0)
            {
                return ErrorCode.Data_Error;
            }
            if (DateMgr.Game.Now >= theme.GetJoinLimitTime())
            {
                return ErrorCode.Activity_OutTime;
            }
            if (times > 10 - theme.BuyTimes)
            {
                return ErrorCode.Activity_NoBuyTimes;
            }
            int cost = times * 50;// 购买单次50钻
            if (!role.CheckDiamond(cost))
            {
                return ErrorCode.NotEnough_Diamond;
            }
            return null;
        }

        /// <summary>
        /// Same start rule as synthesis: join deadline, Step gating of levels 2 and 3, then the
        /// join cap.
        /// </summary>
        public static string CheckBubbleDragonStart(this ThemeComponent self, Role role, BubbleDragon theme, int level)
        {
            if (theme == null || theme.IsExpired())
            {
                return ErrorCode.Activity_Over;
            }
            if (DateMgr.Game.Now >= theme.GetJoinLimitTime())
            {
                return ErrorCode.Activity_Over;
            }
            if (level == 2 || level == 3)
            {
                int gateStep = (level - 1) * 2;//等级阶段为1-2-4天
                if (theme.Step < gateStep)
                {
                    return ErrorCode.Activity_OutTime;
                }
            }
            if (theme.JoinTimes >= theme.GetMaxTimes())
            {
                return ErrorCode.Activity_NoTimes;
            }
            return null;
        }

        /// <summary>
        /// Jump-map purchase check using the shared 10-purchase, 50-diamond rule.
        /// </summary>
        public static string CheckJumpMapGameBuy(this ThemeComponent self, Role role, ThemeJumpMapGame theme, int times)
        {
            if (theme == null || theme.IsExpired())
            {
                return ErrorCode.Activity_Over;
            }
            if (times <= 0)
            {
                return ErrorCode.Data_Error;
            }
            if (DateMgr.Game.Now >= theme.GetJoinLimitTime())
            {
                return ErrorCode.Activity_OutTime;
            }
            if (times > 10 - theme.BuyTimes)
            {
                return ErrorCode.Activity_NoBuyTimes;
            }
            int cost = times * 50;// 购买单次50钻
            if (!role.CheckDiamond(cost))
            {
                return ErrorCode.NotEnough_Diamond;
            }
            return null;
        }

        /// <summary>
        /// Same start rule as synthesis: levels 2 and 3 need Step of at least 2 and 4.
        /// </summary>
        public static string CheckJumpMapGameStart(this ThemeComponent self, Role role, ThemeJumpMapGame theme, int level)
        {
            if (theme == null || theme.IsExpired())
            {
                return ErrorCode.Activity_Over;
            }
            if (DateMgr.Game.Now >= theme.GetJoinLimitTime())
            {
                return ErrorCode.Activity_Over;
            }
            if (level == 2 || level == 3)
            {
                int gateStep = (level - 1) * 2;//等级阶段为1-2-4天
                if (theme.Step < gateStep)
                {
                    return ErrorCode.Activity_OutTime;
                }
            }
            if (theme.JoinTimes >= theme.GetMaxTimes())
            {
                return ErrorCode.Activity_NoTimes;
            }
            return null;
        }

        #region 大西瓜合成
        /// <summary>
        /// Each prop type may be bought at most once. CheckMergeBigWatermelonPropBuy compares the
        /// per-type buy counter with this value.
        /// </summary>
        public static int GetMergeBigWatermelonPropBuyLimit()
        {
            return 1;
        }

        /// <summary>
        /// Diamond price of one prop purchase, passed to role.CheckDiamond.
        /// </summary>
        public static int GetMergeBigWatermelonPropCost()
        {
            return 50;
        }

        /// <summary>
        /// Only types 1 and 2 are valid props. The getters and setters below recognise only these
        /// two.
        /// </summary>
        public static bool IsMergeBigWatermelonPropType(int propType)
        {
            return propType == 1 || propType == 2;
        }

        /// <summary>
        /// Maps type 1 to RunShakePropTimes and type 2 to RunBuoyancyPropTimes. A null theme or any
        /// other type reads as 0, which the use check treats as no uses left.
        /// </summary>
        public static int GetMergeBigWatermelonPropTimes(ThemeMergeBigWatermelon theme, int propType)
        {
            if (theme == null)
            {
                return 0;
            }
            switch (propType)
            {
                case 1: return theme.RunShakePropTimes;
                case 2: return theme.RunBuoyancyPropTimes;
                default: return 0;
            }
        }

        /// <summary>
        /// Writes the use counter for type 1 or 2. A null theme or any other type is ignored
        /// silently.
        /// </summary>
        public static void SetMergeBigWatermelonPropTimes(ThemeMergeBigWatermelon theme, int propType, int times)
        {
            if (theme == null)
            {
                return;
            }
            switch (propType)
            {
                case 1: theme.RunShakePropTimes = times; break;
                case 2: theme.RunBuoyancyPropTimes = times; break;
            }
        }

        /// <summary>
        /// Maps type 1 to RunShakePropBuyTimes and type 2 to RunBuoyancyPropBuyTimes. A null theme
        /// or any other type reads as 0.
        /// </summary>
        public static int GetMergeBigWatermelonPropBuyTimes(ThemeMergeBigWatermelon theme, int propType)
        {
            if (theme == null)
            {
                return 0;
            }
            switch (propType)
            {
                case 1: return theme.RunShakePropBuyTimes;
                case 2: return theme.RunBuoyancyPropBuyTimes;
                default: return 0;
            }
        }

        /// <summary>
        /// Writes the purchase counter for type 1 or 2. A null theme or any other type is ignored.
        /// </summary>
        public static void SetMergeBigWatermelonPropBuyTimes(ThemeMergeBigWatermelon theme, int propType, int times)
        {
            if (theme == null)
            {
                return;
            }
            switch (propType)
            {
                case 1: theme.RunShakePropBuyTimes = times; break;
                case 2: theme.RunBuoyancyPropBuyTimes = times; break;
            }
        }

        /// <summary>
        /// Watermelon game purchase check: positive count, before the join deadline, at most 10
        /// purchases, 50 diamonds each.
        /// </summary>
        public static string CheckMergeBigWatermelonBuy(this ThemeComponent self, Role role, ThemeMergeBigWatermelon theme, int times)
        {
            if (theme == null || theme.IsExpired())
            {
                return ErrorCode.Activity_Over;
            }
            if (times <= 0)
            {
                return ErrorCode.Data_Error;
            }
            if (DateMgr.Game.Now >= theme.GetJoinLimitTime())
            {
                return ErrorCode.Activity_OutTime;
            }
            if (times > 10 - theme.BuyTimes)
            {
                return ErrorCode.Activity_NoBuyTimes;
            }
            int cost = times * 50;// 购买单次50钻
            if (!role.CheckDiamond(cost))
            {
                return ErrorCode.NotEnough_Diamond;
            }
            return null;
        }

        /// <summary>
        /// Validates starting the watermelon game. The level must be 1–3 and have both level and
        /// drop configs. Levels 2 and 3 then need Step of at least 2 and 4, and JoinTimes must be
        /// below the cap.
        /// </summary>
        public static string CheckMergeBigWatermelonStart(this ThemeComponent self, Role role, ThemeMergeBigWatermelon theme, int level)
        {
            if (theme == null || theme.IsExpired())
            {
                return ErrorCode.Activity_Over;
            }
            if (DateMgr.Game.Now >= theme.GetJoinLimitTime())
            {
                return ErrorCode.Activity_Over;
            }
            if (level != 1 && level != 2 && level != 3)
            {
                return ErrorCode.Data_Error;
            }
            // Both per-level tables must return configs, so a level without data fails with
            // Data_Error before the step gate is checked.
            if (MergeBigWatermelonLevelConfigCategory.Instance.GetConfigs(level) == null ||
                MergeBigWatermelonDropConfigCategory.Instance.GetConfigs(level) == null)
            {
                return ErrorCode.Data_Error;
            }
            if (level == 2 || level == 3)
            {
                int gateStep = (level - 1) * 2;//等级阶段为1-2-4天
                if (theme.Step < gateStep)
                {
                    return ErrorCode.Activity_OutTime;
                }
            }
            if (theme.JoinTimes >= theme.GetMaxTimes())
            {
                return ErrorCode.Activity_NoTimes;
            }
            return null;
        }

        /// <summary>
        /// Using a prop first passes the shared run-state check for the theme, prop type and seed,
        /// then needs at least one remaining use of that type.
        /// </summary>
        public static string CheckMergeBigWatermelonPropUse(this ThemeComponent self, Role role, ThemeMergeBigWatermelon theme, int propType, long seed)
        {
            string res = CheckMergeBigWatermelonPropRunState(theme, propType, seed);
            if (res != null)
            {
                return res;
            }
            if (GetMergeBigWatermelonPropTimes(theme, propType) <= 0)
            {
                return ErrorCode.Activity_NoTimes;
            }
            return null;
        }

        /// <summary>
        /// Buying a prop passes the same run-state check, then needs the per-type purchase count
        /// below the limit of 1 and 50 diamonds. A second purchase of the same type gives
        /// NoBuyTimes.
        /// </summary>
        public static string CheckMergeBigWatermelonPropBuy(this ThemeComponent self, Role role, ThemeMergeBigWatermelon theme, int propType, long seed)
        {
            string res = CheckMergeBigWatermelonPropRunState(theme, propType, seed);
            if (res != null)
            {
                return res;
            }
            if (GetMergeBigWatermelonPropBuyTimes(theme, propType) >= GetMergeBigWatermelonPropBuyLimit())
            {
                return ErrorCode.Activity_NoBuyTimes;
            }
            if (!role.CheckDiamond(GetMergeBigWatermelonPropCost()))
            {
                return ErrorCode.NotEnough_Diamond;
            }
            return null;
        }
        #endregion
    }
}
