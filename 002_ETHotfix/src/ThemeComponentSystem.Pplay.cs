using ETModel;

namespace ETHotfix
{
    /// <summary>
    /// The theme commands CMD_THEME.cs calls that no file holds: each runs its Check* of
    /// ThemeComponentSystem.8 and then does what that check guards, as CMD_THEME_BUY/BONUS do.
    /// </summary>
    public static partial class ThemeComponentSystem
    {
        /// <summary>
        /// 兑换：CheckShop, then the handler's DoShop (num copies of the row's cost and reward)
        /// </summary>
        public static async ETTask<DData> CMD_THEME_SHOP(this ThemeComponent self, Role role, DData args)
        {
            var id = args.QueryInt(DKey.Id);
            var no = args.QueryInt(DKey.No);
            var num = args.QueryInt(DKey.Num, 1);
            var error = self.CheckShop(role, id, no, num);
            if (error != null)
            {
                return ResponseUtil.CommonError(error);
            }

            error = self.GetHandler<AThemeHandler>(id).DoShop(role, no, num);
            if (error != null)
            {
                return ResponseUtil.CommonError(error);
            }

            await ETTask.CompletedTask;
            return ResponseUtil.Success;
        }

        /// <summary>
        /// 免费档位领取：the row's reward, once (FreeBonusFlag, which CheckBonusFree reads)
        /// </summary>
        public static async ETTask<DData> CMD_THEME_BONUS_FREE(this ThemeComponent self, Role role, DData args)
        {
            var id = args.QueryInt(DKey.Id);
            var no = args.QueryInt(DKey.No);
            var error = self.CheckBonusFree(role, id, no);
            if (error != null)
            {
                return ResponseUtil.CommonError(error);
            }

            var theme = role.GetTheme(id);
            var config = theme.GetConfig(no);
            error = role.CheckBonus(config.GetBonusInfos());
            if (error != null)
            {
                return ResponseUtil.CommonError(error);
            }

            Theme.FreeBonusFlag.Set(theme, no, true);
            role.GiveBonus(config.GetBonusInfos(), theme.GetConfig().GetName());
            await ETTask.CompletedTask;
            return ResponseUtil.Success;
        }

        /// <summary>
        /// 购买积分：the level pass (ThemeLevelVip) buys level score (CheckBuyLevelScore matches Theme_LevelVip's
        /// DoBuyScore), the others score tiers (CheckBuyScore); the handler's DoBuyScore pays and adds.
        /// </summary>
        public static async ETTask<DData> CMD_THEME_BUY_SCORE(this ThemeComponent self, Role role, DData args)
        {
            var id = args.QueryInt(DKey.Id);
            var num = args.QueryInt(DKey.Num);
            var theme = role.GetTheme(id);
            var handler = self.GetHandler<AThemeHandler>(id);
            var error = theme is ThemeLevelVip ? self.CheckBuyLevelScore(role, theme, num) : self.CheckBuyScore(role, theme, num);
            if (error != null)
            {
                return ResponseUtil.CommonError(error);
            }

            error = handler.DoBuyScore(role, num);
            if (error != null)
            {
                return ResponseUtil.CommonError(error);
            }

            await ETTask.CompletedTask;
            return ResponseUtil.Success;
        }

        /// <summary>
        /// 排行点赞：once per theme (CheckRankThumb refuses once ProgValue is set). No file shows a
        /// reward for it, so it only marks the thumb.
        /// </summary>
        public static async ETTask<DData> CMD_THEME_RANK_THUMB(this ThemeComponent self, Role role, DData args)
        {
            var theme = role.GetTheme(args.QueryInt(DKey.Id));
            var error = self.CheckRankThumb(role, theme);
            if (error != null)
            {
                return ResponseUtil.CommonError(error);
            }

            theme.ProgValue = 1;
            await ETTask.CompletedTask;
            return ResponseUtil.Success;
        }

        /// <summary>
        /// 新活动已查看：the theme's NewFlag (written only when it changes)
        /// </summary>
        public static async ETTask<DData> CMD_THEME_SET_NEW(this ThemeComponent self, Role role, DData args)
        {
            var theme = role.GetTheme(args.QueryInt(DKey.Id));
            if (theme == null || theme.IsExpired())
            {
                return ResponseUtil.CommonError("Activity_Over");
            }

            theme.NewFlag = true;
            await ETTask.CompletedTask;
            return ResponseUtil.Success;
        }

        /// <summary>
        /// 心愿通行证选择：the chosen round of rows (Loops, which GetConfig(s) read), before joining
        /// </summary>
        public static async ETTask<DData> CMD_THEME_SET_FAVOR_PASS(this ThemeComponent self, Role role, DData args)
        {
            var theme = role.GetTheme(args.QueryInt(DKey.Id));
            var index = args.QueryInt(DKey.No);
            var error = self.CheckSetFavorPass(theme, index);
            if (error != null)
            {
                return ResponseUtil.CommonError(error);
            }

            theme.Loops = index;
            await ETTask.CompletedTask;
            return ResponseUtil.Success;
        }

        /// <summary>
        /// 武魂升阶心愿选择：as the favor pass, the chosen round of rows
        /// </summary>
        public static async ETTask<DData> CMD_THEME_HERO_GRADE_FAVOR(this ThemeComponent self, Role role, DData args)
        {
            var theme = role.GetTheme(args.QueryInt(DKey.Id));
            var index = args.QueryInt(DKey.No);
            var error = self.CheckSetFavorHeroGrade(theme, index);
            if (error != null)
            {
                return ResponseUtil.CommonError(error);
            }

            theme.Loops = index;
            await ETTask.CompletedTask;
            return ResponseUtil.Success;
        }

        /// <summary>
        /// 许愿召唤设置心愿：the wish is kept in ProgValue, where CheckWishDraw reads it
        /// </summary>
        public static async ETTask<DData> CMD_THEME_WISH_DRAW_SET(this ThemeComponent self, Role role, DData args)
        {
            var theme = role.GetTheme(args.QueryInt(DKey.Id));
            var wish = args.QueryInt(DKey.Item);
            var error = self.CheckSetWishDraw(role, theme, wish);
            if (error != null)
            {
                return ResponseUtil.CommonError(error);
            }

            theme.ProgValue = wish;
            await ETTask.CompletedTask;
            return ResponseUtil.Success;
        }

        /// <summary>
        /// 许愿召唤次数奖励：the row of that draw count, through the handler's DoBonus (the flags
        /// CheckGetWishDrawTimesReward reads)
        /// </summary>
        public static async ETTask<DData> CMD_THEME_WISH_TIMES_REWARD(this ThemeComponent self, Role role, DData args)
        {
            var id = args.QueryInt(DKey.Id);
            var times = args.QueryInt(DKey.Num);
            var theme = role.GetTheme(id);
            var error = self.CheckGetWishDrawTimesReward(role, theme, times);
            if (error != null)
            {
                return ResponseUtil.CommonError(error);
            }

            error = self.GetHandler(id).DoBonus(role, times);
            if (error != null)
            {
                return ResponseUtil.CommonError(error);
            }

            await ETTask.CompletedTask;
            return ResponseUtil.Success;
        }

        /// <summary>
        /// 开服展示 - 开始战斗：keeps the theme and stage where CMD_THEME_DISPLAY_BALANCE reads them
        /// </summary>
        public static async ETTask<DData> CMD_THEME_DISPLAY_BATTLE(this ThemeComponent self, Role role, DData args)
        {
            var theme = role.GetTheme<ThemeDisplay>(args.QueryInt(DKey.Id));
            var cond = args.QueryInt(DKey.Cond);
            var error = self.CheckDisplayBattle(role, theme, cond);
            if (error != null)
            {
                return ResponseUtil.CommonError(error);
            }

            role.Player.Other.SetInt("ThemeDisplay", theme.ID);
            role.Player.Other.SetInt("ThemeDisplayBaseChapterConfig", cond);
            var seed = IdGenerater.GenerateId();
            // the team ThemeDisplayBattleField fights with
            role.Player.AddBattle(BattleType.ThemeDisplay, seed, TeamType.NewbiePVE);
            await ETTask.CompletedTask;
            return new DData(DKey.Seed, seed);
        }

        /// <summary>
        /// 时光影吧 - 已观看：the memory viewed counts as its play (IPlayRewardable: a row is
        /// finished once ProgValue reaches its Cond); guessed: ProgValue keeps the furthest one viewed.
        /// </summary>
        public static async ETTask<DData> CMD_THEME_TIMEMEMORY_VIEWED(this ThemeComponent self, Role role, DData args)
        {
            var theme = role.GetTheme(args.QueryInt(DKey.Id));
            var no = args.QueryInt(DKey.No);
            if (theme == null || theme.IsExpired())
            {
                return ResponseUtil.CommonError("Activity_Over");
            }

            if (no > theme.ProgValue)
            {
                theme.ProgValue = no;
            }

            await ETTask.CompletedTask;
            return ResponseUtil.Success;
        }

        /// <summary>
        /// 赛车冲刺 - 押注 (ThemeComponentSystem_RallyRush's bettings)
        /// </summary>
        public static ETTask<DData> CMD_RALLY_RUSH_EASY(this ThemeComponent self, Role role, DData args)
        {
            return __RallyRush_Bettings(self, role, args);
        }
    }
}
