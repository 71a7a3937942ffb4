/*
 * Server handlers for the VoidClash battle theme: start a battle, skip it, finish it, run an
 * automatic patrol that starts and finishes in one request, buy from the shop, claim task rewards,
 * view the ranking through the zone server and reset a lane. The battle handlers share one gate:
 * the role's theme must be open, the rank handler must exist, and its Theme_VoidClashBattle view
 * must report IsBattle. Starts and skips are also refused inside the forbidden time window. A
 * start registers a battle on the player under a freshly generated seed, which later requests
 * match or use to read the battle report. VoidClashBattleOver turns the report into a score, level
 * and wave, and updates the per-wave recommendation, failure and morale arrays. New best scores go
 * to the rank and, through zone message 12020, to the zone.
 */
using System;
using ETModel;

namespace ETHotfix
{
    public static partial class ThemeComponentSystem
    {
        /// <summary>
        /// 魔渊鏖战 限制12:00-14:00
        /// </summary>
        /// <returns></returns>
        static bool IsVoidClashBattleForbiddenTime()
        {
            // Start, skip and patrol check this, but CMD_VOIDCLASH_BATTLE_OVER does not, so a
            // battle started before the window can still be finished inside it.
            return ThemeExtension.IsVoidClashBattleForbiddenTime(0);
        }

        /// <summary>
        /// 魔渊鏖战 开始战斗
        /// </summary>
        public static async ETTask<DData> CMD_VOIDCLASH_START_BATTLE(this ThemeComponent self, Role role, DData args)
        {
            int id = args.QueryInt("id");

            VoidClashBattle theme = role.GetTheme<VoidClashBattle>(id);
            // A missing theme and a closed theme give the same Activity_Over error.
            if (theme == null || !theme.IsOpening())
            {
                return ResponseUtil.CommonError("Activity_Over");
            }

            var handler = GetRankHandler(self, id);

            if (handler == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            

            // IsBattle on the shared rank handler stops fighting for everyone, separately from the
            // role's own theme being open.
            var themeVoidClash = handler as Theme_VoidClashBattle;
            //判断活动是否停止
            if (!themeVoidClash.IsBattle)
            {
                return ResponseUtil.CommonError("Activity_Over");
            }
            
            //非竞技活动提示
            if (IsVoidClashBattleForbiddenTime())
            {
                return ResponseUtil.CommonError("VoidClash_Time");
            }

            //发送
            int index = args.QueryInt("index");
            // index selects one of three lanes, which the switch below maps to team types
            // VoidClashA, B and C.
            if (index != 1 && index != 2 && index != 3)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            // The new seed is sent back to the client and stored with the battle, so a later skip
            // must echo it and an over can query the report with it.
            long seed = IdGenerater.GenerateId();
            DData response = new DData("seed", seed);

            // This initial value is always overwritten, because index has already been limited to
            // 1..3.
            TeamType teamType = TeamType.VoidClashA;
            
            switch (index)
            {
                case 1:
                    teamType = TeamType.VoidClashA;
                    break;
                case 2:
                    teamType = TeamType.VoidClashB;
                    break;
                case 3:
                    teamType = TeamType.VoidClashC;
                    break;
            }

            //战斗
            role.Player.AddBattle(BattleType.VoidClash, seed, teamType, true);
            
            // The response carries only the seed; the battle itself runs on the client until a
            // skip or over request.
            return response;
        }

        /// <summary>
        /// 魔渊鏖战 战斗跳过
        /// </summary>
        public static async ETTask<DData> CMD_VOIDCLASH_BATTLE_JUMP(this ThemeComponent self,
            Role role, DData args)
        {
            int id = args.QueryInt("id");

            VoidClashBattle theme = role.GetTheme<VoidClashBattle>(id);
            if (theme == null || !theme.IsOpening())
            {
                return ResponseUtil.CommonError("Activity_Over");
            }

            var handler = GetRankHandler(self, id);

            if (handler == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            

            var themeVoidClash = handler as Theme_VoidClashBattle;
            //判断活动是否停止
            if (!themeVoidClash.IsBattle)
            {
                return ResponseUtil.CommonError("Activity_Over");
            }
            
            //非竞技活动提示
            if (IsVoidClashBattleForbiddenTime())
            {
                return ResponseUtil.CommonError("VoidClash_Time");
            }

            // The client must send the seed issued at start. A mismatch with the player's stored
            // seed returns Battle_NotMatch, so only the currently registered battle can be
            // skipped.
            long seed = args.QueryLong("seed");
            BattleType type = BattleType.VoidClash;
            //检查战斗封印情况
            if (seed != role.Player.GetBattleSeed(type))
            {
                return ResponseUtil.CommonError("Battle_NotMatch");
            }

            DData response = new DData();
            //开始战斗
            var err = await BattleHelper.StartJumpBattle(type, role.Player, args, response);
            if (err != null)
                return err;

            return response;
        }
        
        /// <summary>
        /// 魔渊鏖战 战斗结束
        /// </summary>
        public static async ETTask<DData> CMD_VOIDCLASH_BATTLE_OVER(this ThemeComponent self, Role role, DData args)
        {
            int id = args.QueryInt("id");

            VoidClashBattle theme = role.GetTheme<VoidClashBattle>(id);
            if (theme == null || !theme.IsOpening())
            {
                return ResponseUtil.CommonError("Activity_Over");
            }

            var handler = GetRankHandler(self, id);

            if (handler == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            

            var themeVoidClash = handler as Theme_VoidClashBattle;
            //判断活动是否停止
            if (!themeVoidClash.IsBattle)
            {
                return ResponseUtil.CommonError("Activity_Over");
            }
            
            // With isJump the battle data already stored on the player is used. Otherwise
            // jumpLogDb stays null and the report is queried further down.
            bool isJump = args.QueryBoolean("isJump");
            //跳过的战斗记录
            DData jumpLogDb = isJump ? role.Player.GetBattleDb(BattleType.VoidClash) : null;

            //路标索引
            int index = args.QueryInt("index");
            if (index != 1 && index != 2 && index != 3)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            //计算关卡等级
            var newLevelItem = theme.GetVoidClashNewBattleLevel(themeVoidClash.Stage, index);
            //伪 BOSSIndex 即第几波
            int bossIndex = (themeVoidClash.Stage - 1) * 3 + index;
            // bossIndex is the global wave number 1..9, built from stage and lane. Stage 2, lane 3
            // gives (2-1)*3+3 = 6 and chapter 385000. A stage outside 1..3 hits the default branch
            // and returns Data_Error.
            int chapter = 0;
            switch (bossIndex)
            {
                case 1:
                    chapter = 380000;//1-10
                    break;
                case 2:
                    chapter = 381000;//1-20
                    break;
                case 3:
                    chapter = 382000;//1-30
                    break;
                case 4:
                    chapter = 383000;//2-10
                    break;
                case 5:
                    chapter = 384000;//2-20
                    break;
                case 6:
                    chapter = 385000;//2-30
                    break;
                case 7:
                    chapter = 386000;//3-10
                    break;
                case 8:
                    chapter = 387000;//3-20
                    break;
                case 9:
                    chapter = 388000;//3-30
                    break;
                default:
                    return ResponseUtil.CommonError("Data_Error");
            }
            
            //战报
            if (jumpLogDb == null)
            {
                // These values are added to the incoming args and sent to QueryBattle with the
                // seed registered at start. If the query fails, its result is returned unchanged
                // and the battle stays registered.
                args.Add("chapter", chapter);
                args.Add("lv", newLevelItem.Item1);
                args.Add("bossIndex", bossIndex);
                args.Add("Theme", id);
                args.Add("baseIndex", index);
                args.Add("seed", role.Player.GetBattleSeed(BattleType.VoidClash));
                var rt2 = await BattleHelper.QueryBattle(BattleType.VoidClash, role.Player, args,
                    BattleCheckKind.Default);
                jumpLogDb = rt2;

                if (!ErrType.IsSuccess(jumpLogDb))
                    return jumpLogDb;
            }
            
            //清除战斗信息
            role.Player.RemoveBattle(BattleType.VoidClash);

            //再次判断活动是否停止
            if (!themeVoidClash.IsBattle)
            {
                // The battle was already removed above, so stopping here drops the result without
                // counting the attempt.
                return ResponseUtil.CommonError("Activity_Over");
            }

            //统计挑战次数
            theme.JoinTimes++;
            //统计经验/进度
            theme.ProgValue++;

            //处理战报
            bool isWin = jumpLogDb.QueryBoolean("iswin");
            // JoinTimes and ProgValue are incremented before the outcome is read, so losses count
            // as attempts too. noLimitLeve is not passed here, so a normal battle is scored at the
            // stored or recommended level.
            var (score, newLevel, look, over) = await VoidClashBattleOver(self, isWin, role, theme,
                index, themeVoidClash.RankDate, id, jumpLogDb, bossIndex);
            DData result = new DData();
            // Short keys: ns is the score, s the level used, w the wave reached.
            result.Set("ns", score);//分数
            result.Set("s", newLevel);//关卡等级
            result.Set("w", look);//第几波
            
            // The team and BattleMgr.FVersion are added only when a team is returned and
            // Define.CheckTeam is set.
            var battelTeam = role.Player.GetBattleTeam(BattleType.VoidClash);
            if (battelTeam != null && Define.CheckTeam)
            {
                result.Set("team", battelTeam);
                result.Set("sver", BattleMgr.FVersion);
            }

            return result;
        }
        
        /// <summary>
        /// Turns one battle outcome into (score, level used, wave reached, needOver) and updates
        /// the lane's stored level, wave and best score. The level is the recommended level for
        /// bossIndex when one applies, otherwise noLimitLeve when positive, otherwise the stored
        /// level. Scores combine 15000 per level, 1000 per cleared wave and a 0-999 survival part.
        /// bossIndex is 1-based into Recommend, Failure and AutoLevel.
        /// </summary>
        public static async ETTask<(int, int, int, bool)> VoidClashBattleOver(this ThemeComponent self,
            bool isWin, Role role, VoidClashBattle theme, int index, long rankDate, int id, DData logDb, int bossIndex,int noLimitLeve = 0)
        {
            //计算关卡等级
            var ltItem = theme.GetVoidClashNewLevel(index);
            var newLevel = ltItem.Item1;
            var recommendLeve = 0;
            // A recommendation applies only to an untouched lane, meaning stored level 1, wave 0
            // and score 0, and only if the recommendation is above 1.
            if (ltItem.Item1 == 1 && ltItem.Item2 == 0 && theme.GetVoidClashNewScore(index) == 0)
            {
                if (theme.Recommend[bossIndex - 1] > ltItem.Item1)
                    recommendLeve = theme.Recommend[bossIndex - 1];
            }

            if (recommendLeve > 0)
                newLevel = recommendLeve;
            else if (noLimitLeve > 0)
                newLevel = noLimitLeve;
             
            // One level is worth 15000 points, and each wave inside it is worth 1000.
            const int countForOneLevel = 15000;
            int score = 0; //本次分数
            int look = 0; //关卡星级：通关
            bool needOver = false; //是否提前结束

            // A win stores wave 5 at newLevel and scores the whole level. Level 4 gives 4 * 15000
            // = 60000 and look 5.
            if (isWin)
            {
                //更新星级
                theme.AddVoidClashNewLevel(index, 5, newLevel);

                var baseScore = newLevel * countForOneLevel;
                //手动更新士气减半
                if (recommendLeve <= 0 && noLimitLeve > 0)
                {
                    //上次无限等级更新士气/2（每天7点刷新为50）
                    var valLevel = theme.GetVoidClashAutoLevel(bossIndex);
                    if (valLevel < 50)
                    {
                        var valLv = valLevel / 2;
                        theme.AutoLevel[bossIndex - 1] = valLv;
                        // After changing an element in place, the array is reassigned to its own
                        // property so that the setter runs. Failure and Recommend follow the same
                        // pattern below.
                        theme.AutoLevel = theme.AutoLevel;
                    }
                }

                //记录积分（最高值）
                if (theme.SetVoidClashNewScore(index, baseScore))
                {
                    await self.TryInsertRankAsync(role, theme,
                        theme.GetVoidClashMaxScore(), rankDate);
                    await Api.Zone.SendZone(theme.StartTime, 12020, new DData("guid",
                        role.Guid, "v", theme.GetVoidClashMaxScore(), "id", id));
                }
                
                score = baseScore;
                look = 5;
            }
            else
            {
                // A loss ends the run by default. Only the unlimited branch below can clear this
                // flag.
                needOver = true;

                //原每波读条初三章
                var logData = logDb.QueryData("fill");
                var ec = logData?.QueryData("eteamcacheEnd");
                int overWave = logData?.QueryInt("overwave") ?? 1;
                look = overWave;

                var recommendWave = noLimitLeve > 0 ? 0 : ltItem.Item2;

                //上次通关结束
                int newScore = 0;
                
                // The survival score averages HpP over entries that have MaxHp above 0, always
                // skipping the first entry, and takes (1 - average) * 1000 truncated. For two
                // entries at HpP 0.25 and 0.75 the average is 0.5, which gives 500. A result of
                // 1000 is lowered to 999 whenever the average is below 1.
                if (ec != null)
                {
                    //HpP公式得出来(1 - HpP) * 1000
                    int stillLive = 0;
                    Fix64 hp = (Fix64)0;
                    int tmp = 0;
                    foreach (DData d in ec.Values)
                    {
                        ++tmp;
                        if (d.QueryInt("MaxHp") > 0 && tmp > 1)
                        {
                            stillLive++;
                            hp += d.QueryFix64("HpP");
                        }
                    }

                    // stillLive counts only the entries that were added into hp, so hp becomes
                    // their mean.
                    hp /= stillLive;

                    //存活分制0-999
                    newScore = (1000 * (1 - hp)).int_value;
                    //血量余数为0时，存活分 = 999
                    if (hp < 1 && newScore == 1000)
                        newScore = 999;
                }
                
                // A recommended-level loss is scored as (level-1)*15000 + (wave-1)*1000 + survival
                // and is not saved as a best score. Each loss adds one failure and lowers the
                // recommendation to (int)(current * (1 - 0.1 * failures)). With recommendation 20
                // and 5 failures that is 10. At 10 failures, or when the result is 0 or less, the
                // recommendation is cleared.
                if (recommendLeve > 0)
                {
                    var baseScore = (recommendLeve - 1) * countForOneLevel;
                    var waveScore = (overWave - 1) * 1000;
                    score = baseScore + waveScore + newScore;
                    //推荐失败达到10次，下次不给推荐
                    theme.Failure[bossIndex - 1] += 1;
                    theme.Failure = theme.Failure;
                    
                    int failure = theme.Failure[bossIndex - 1];
                    if (failure >= 10)
                    {
                        theme.Recommend[bossIndex - 1] = 0;
                        theme.Recommend = theme.Recommend;
                    }
                    else
                    {
                        var lvt = (int) (recommendLeve * (1f - failure * 0.1f));
                        if (lvt <= 0)
                        {
                            theme.Recommend[bossIndex - 1] = 0;
                        }
                        else
                        {
                            theme.Recommend[bossIndex - 1] = lvt;
                        }

                        theme.Recommend = theme.Recommend;
                    }
                }
                else if (noLimitLeve > 0)
                {
                    var baseScore = (noLimitLeve - 1) * countForOneLevel;
                    var waveScore = (overWave - 1) * 1000;
                    score = baseScore + waveScore + newScore;
                    //下降士气50%
                    var valLevel = theme.GetVoidClashAutoLevel(bossIndex);
                    var valLv = valLevel / 2;

                    theme.AutoLevel[bossIndex - 1] = valLv;
                    theme.AutoLevel = theme.AutoLevel;
                    if (valLv > 1)
                        needOver = false;
                }
                else
                {
                    // overWave - 1 is the number of waves cleared, compared with the stored wave.
                    // If they are equal, the score is saved only when it beats the previous best.
                    // If more waves were cleared, the stored wave is raised and the score is
                    // offered as a new best. If fewer, the score is only returned.
                    int baseScore;
                    //是否上届通关（达到伪上限推荐通关）
                    if (recommendWave == 0 && overWave - 1 == recommendWave)
                    {
                        baseScore = (ltItem.Item1 - 1) * countForOneLevel;
                        var prevScore = theme.GetVoidClashNewScore(index);
                        int addScore = baseScore + newScore;
                        //只有分数高于历史最高才更新，刷新积分
                        if (addScore > prevScore && theme.SetVoidClashNewScore(index, addScore))
                        {
                            await self.TryInsertRankAsync(role, theme, theme.GetVoidClashMaxScore(), rankDate);
                            await Api.Zone.SendZone(theme.StartTime, 12020,
                                new DData("guid", role.Guid, "v", theme.GetVoidClashMaxScore(), "id", id));
                        }

                        score = baseScore + newScore;
                    }
                    else if (recommendWave != 0 && overWave - 1 == recommendWave)
                    {
                        // Stored level 3 at wave 2 with overWave 3 gives 30000 + 2000 plus
                        // survival, saved only if it beats the old best.
                        baseScore = (ltItem.Item1 - 1) * countForOneLevel + recommendWave * 1000;
                        var prevScore = theme.GetVoidClashNewScore(index);
                        int addScore = baseScore + newScore;
                        //只有分数高于历史最高才更新，刷新积分
                        if (addScore > prevScore && theme.SetVoidClashNewScore(index, addScore))
                        {
                            await self.TryInsertRankAsync(role, theme, theme.GetVoidClashMaxScore(), rankDate);
                            await Api.Zone.SendZone(theme.StartTime, 12020,
                                new DData("guid", role.Guid, "v", theme.GetVoidClashMaxScore(), "id", id));
                        }

                        score = baseScore + newScore;
                    }
                    else if (overWave - 1 > recommendWave)
                    {
                        // Stored level 3 at wave 2 with overWave 5 stores wave 4 and scores 30000
                        // + 4000 plus survival.
                        theme.AddVoidClashNewLevel(index, overWave - 1, ltItem.Item1);
                        baseScore = (ltItem.Item1 - 1) * countForOneLevel + (overWave - 1) * 1000;
                        //更新最高积分
                        if (theme.SetVoidClashNewScore(index, baseScore + newScore))
                        {
                            await self.TryInsertRankAsync(role, theme, theme.GetVoidClashMaxScore(), rankDate);
                            await Api.Zone.SendZone(theme.StartTime, 12020,
                                new DData("guid", role.Guid, "v", theme.GetVoidClashMaxScore(), "id", id));
                        }

                        score = baseScore + newScore;
                    }
                    else
                    {
                        var baseScore1 = (ltItem.Item1 - 1) * countForOneLevel + (overWave - 1) * 1000;
                        score = baseScore1 + newScore;
                    }
                    
                }
            }

            // look is 5 on a win, otherwise the wave the battle ended on.
            return (score, newLevel, look, needOver);
        }

        /// <summary>
        /// 魔渊鏖战 商店
        /// </summary>
        public static async ETTask<DData> CMD_VOIDCLASH_SHOP(this ThemeComponent self, Role role, DData args)
        {
            int id = args.QueryInt("id");
            int no = args.QueryInt("no");
            int num = args.QueryInt("num");

            VoidClashBattle theme = role.GetTheme<VoidClashBattle>(id);
            if (theme == null || !theme.IsOpening())
                return ResponseUtil.CommonError("Activity_Over");

            var handler = GetRankHandler(self, id);
            if (handler == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            var config = theme.GetCategory().Get(no);
            if (config == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            
             //检测:购买次数
            int totalBuyTime = 0;
            // For items with BuyLimet 1, the previous purchase count is read from the rank service
            // only once the handler's Stage is over. Otherwise VoidClashCheckShop receives 0.
            if (config.QueryInt("BuyLimet") == 1)
            {
                //获取存储数据
                if (VoidClashBattleState.IsOver(handler.Stage))
                {
                    totalBuyTime = (int)await Api.Rank.QueryIndexAsync(1997, theme.ID, role.Guid, theme.StartTime);
                }
            }

            //再次判断活动是否可用
            theme = role.GetTheme<VoidClashBattle>(id);
            // Theme and handler are looked up again after the awaited rank query, and the purchase
            // is refused if the activity closed in the meantime.
            if (theme == null || !theme.IsOpening())
            {
                return ResponseUtil.CommonError("Activity_Over");
            }

            handler = GetRankHandler(self, id);
            if (handler == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            
            string error = theme.VoidClashCheckShop(role, no, num, totalBuyTime);
            if (error != null)
                return ResponseUtil.CommonError(error);

            // Purchase progress is recorded for every item except unlimited ones.
            if (!config.IsNoLimit())
                theme.AddProgress(no, num);

            //购买
            if (num > 1)
            {
                // For several units, each cost and each bonus amount is multiplied by num, so a
                // cost of 20 bought 3 times charges 60. CostNums is read in step with CostItems.
                int[] costs = config.CostItems;
                int[] costNums = config.CostNums;
                for (int i = 0; i < costs.Length; i++)
                {
                    role.Cost(costs[i], costNums[i] * num, handler.Name);
                }

                var bonuss = config.GetBonusInfos();
                foreach (var bonus in bonuss)
                {
                    role.GiveBonus(bonus.ClassId, bonus.Amount * num, handler.Name);
                }
                
            }
            else
            {
                // A single unit uses the array overloads with the configured amounts unchanged.
                role.Cost(config.CostItems, config.CostNums, handler.Name);
                role.GiveBonus(config.GetBonusInfos(), handler.Name);
            }

            await ETTask.CompletedTask;
            return ResponseUtil.Success;
        }

        /// <summary>
        /// 魔渊鏖战 任务领取
        /// </summary>
        public static async ETTask<DData> CMD_VOIDCLASH_REWORE(this ThemeComponent self, Role role, DData args)
        {
            int id = args.QueryInt("id");
            //配置ID
            int no = args.QueryInt("no");

            VoidClashBattle theme = role.GetTheme<VoidClashBattle>(id);
            if (theme == null || !theme.IsOpening())
            {
                return ResponseUtil.CommonError("Activity_Over");
            }

            // no selects a task config. The tasks actually paid are chosen from its group below.
            var config = theme.GetTaskCategory().Get(no);
            if (config == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            //检查任务组
            if (config.Group != 0 && config.Group != theme.ShareProgValue)
            {
                // Tasks in group 0 pass this check; any other group must equal ShareProgValue.
                return ResponseUtil.CommonError("Data_Error");
            }
            
            //检查是否领取过
            if (theme.IsTaskBonused(no))
            {
                return ResponseUtil.CommonError("Activity_Bonused");
            }

            //获取当前分组的所有任务
            var tasks = theme.GetTaskCategory().GetTasks(config.Group);
            // Claiming one task pays every task in the same group that meets its condition and is
            // not yet paid. TaskId 108 compares its progress value with Cond. TaskId 109 compares
            // the first value of GetScoreTaskProg with GetVoidClashTaskCond. Other TaskIds are
            // never paid here, and Success is returned even when nothing was paid.
            if (tasks != null)
            {
                foreach (var task in tasks)
                {
                    switch (task.TaskId)
                    {
                        case 108:
                            if (theme.GetTaskProgValue(task.TaskId) >= task.Cond && !theme.IsTaskBonused(task.Id))
                            {
                                theme.SetTaskBonused(task.Id, true);
                                role.GiveBonus(task.GetBonusInfos(), "魔渊鏖战");
                            }
                            break;
                        case 109:
                            if (theme.GetScoreTaskProg().Item1 >= theme.GetVoidClashTaskCond(task) && !theme.IsTaskBonused(task.Id))
                            {
                                theme.SetTaskBonused(task.Id, true);
                                role.GiveBonus(task.GetBonusInfos(), "魔渊鏖战");
                            }
                            break;
                    }
                }
            }


            await ETTask.CompletedTask;
            return ResponseUtil.Success;
        }
        
        #region 美术场景表现

        /// <summary>
        /// 魔渊鏖战 查看积分排行
        /// </summary>
        public static async ETTask<DData> CMD_VOIDCLASH_LOOK_SCORE(this ThemeComponent self, Role role, DData args)
        {
            int id = args.QueryInt("id");

            VoidClashBattle theme = role.GetTheme<VoidClashBattle>(id);
            if (theme == null || !theme.IsOpening())
            {
                return ResponseUtil.CommonError("Activity_Over");
            }
            
            //通过Zone服查看，以防单次请求实体排行太多
            var response =  await Api.Zone.SendZone(theme.StartTime, 12022,
                new DData("guid", role.Guid, "id", id));

            return response;
        }
        
        /// <summary>
        /// 魔渊鏖战 选择任意层重置关卡等级
        /// </summary>
        public static async ETTask<DData> CMD_VOIDCLASH_LOOK_RESET(this ThemeComponent self, Role role, DData args)
        {
            int id = args.QueryInt("id");

            VoidClashBattle theme = role.GetTheme<VoidClashBattle>(id);
            if (theme == null || !theme.IsOpening())
            {
                return ResponseUtil.CommonError("Activity_Over");
            }

            var handler = GetRankHandler(self, id);

            if (handler == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }
            

            var themeVoidClash = handler as Theme_VoidClashBattle;
            //判断活动是否停止
            if (!themeVoidClash.IsBattle)
            {
                return ResponseUtil.CommonError("Activity_Over");
            }

            int index = args.QueryInt("i");
            if (index != 1 && index != 2 && index != 3)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            // Before a lane is cleared, the sums of all three lanes' scores and levels are kept as
            // MaxScore and MaxLevel when they exceed the stored values.
            int score = theme.NewScore1 + theme.NewScore2 + theme.NewScore3;

            if (theme.MaxScore < score)
                theme.MaxScore = score;
            
            score = theme.NewLevel1 + theme.NewLevel2 + theme.NewLevel3;
            if (theme.MaxLevel < score)
                theme.MaxLevel = score;
            
            // The chosen lane's level is set to 100 and its score to 0; the other lanes keep their
            // values.
            switch (index)
            {
                case 1:
                    theme.NewLevel1 = 100;
                    theme.NewScore1 = 0;
                    break;
                case 2:
                    theme.NewLevel2 = 100;
                    theme.NewScore2 = 0;
                    break;
                case 3:
                    theme.NewLevel3 = 100;
                    theme.NewScore3 = 0;
                    break;
            }
            
            //失败次数统计清空
            int bossIndex = (themeVoidClash.Stage - 1) * 3 + index - 1;
            // Here bossIndex is already 0-based because of the -1, so stage 2, lane 1 resets
            // element 3. The recommendation is restored from RecommendEx, the failure count is
            // cleared and morale is set back to 50.
            theme.Recommend[bossIndex] = theme.RecommendEx[bossIndex];
            theme.Recommend = theme.Recommend;
            theme.Failure[bossIndex] = 0;
            theme.Failure = theme.Failure;
            //重置士气
            theme.AutoLevel[bossIndex] = 50;
            theme.AutoLevel = theme.AutoLevel;
            
            await ETTask.CompletedTask;
            return ResponseUtil.Success;
        }

        
        /// <summary>
        /// 魔渊鏖战 巡逻
        /// </summary>
        public static async ETTask<DData> CMD_VOIDCLASH_LOOK_AUTO(this ThemeComponent self, Role role, DData args)
        {
            int id = args.QueryInt("id");
            VoidClashBattle theme = role.GetTheme<VoidClashBattle>(id);
            if (theme == null || !theme.IsOpening())
            {
                return ResponseUtil.CommonError("Activity_Over");
            }

            var handler = GetRankHandler(self, id);
            if (handler == null)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            var themeVoidClash = handler as Theme_VoidClashBattle;
            //判断活动是否停止
            if (!themeVoidClash.IsBattle)
            {
                return ResponseUtil.CommonError("Activity_Over");
            }

            //非竞技活动提示
            if (IsVoidClashBattleForbiddenTime())
            {
                return ResponseUtil.CommonError("VoidClash_Time");
            }

            //不限制等级挑战
            bool isNoLimit = args.QueryBoolean("isNoLimit");
            int index = args.QueryInt("index");
            if (index != 1 && index != 2 && index != 3)
            {
                return ResponseUtil.CommonError("Data_Error");
            }

            // Unlike CMD_VOIDCLASH_START_BATTLE, the seed is not returned; the battle is
            // registered here and resolved within this same request.
            long seed = IdGenerater.GenerateId();
            TeamType teamType = TeamType.VoidClashA;
            
            switch (index)
            {
                case 1:
                    teamType = TeamType.VoidClashA;
                    break;
                case 2:
                    teamType = TeamType.VoidClashB;
                    break;
                case 3:
                    teamType = TeamType.VoidClashC;
                    break;
            }

            //战斗
            role.Player.AddBattle(BattleType.VoidClash, seed, teamType, true);
            
            DData response = new DData();
            // Same wave and chapter mapping as in CMD_VOIDCLASH_BATTLE_OVER. An out-of-range stage
            // returns Data_Error with the battle already registered.
            int bossIndex = (themeVoidClash.Stage - 1) * 3 + index;
            int chapter = 0;
            switch (bossIndex)
            {
                case 1:
                    chapter = 380000;//1-10
                    break;
                case 2:
                    chapter = 381000;//1-20
                    break;
                case 3:
                    chapter = 382000;//1-30
                    break;
                case 4:
                    chapter = 383000;//2-10
                    break;
                case 5:
                    chapter = 384000;//2-20
                    break;
                case 6:
                    chapter = 385000;//2-30
                    break;
                case 7:
                    chapter = 386000;//3-10
                    break;
                case 8:
                    chapter = 387000;//3-20
                    break;
                case 9:
                    chapter = 388000;//3-30
                    break;
                default:
                    return ResponseUtil.CommonError("Data_Error");
            }
            
            //计算关卡等级
            var newLevelItem = theme.GetVoidClashNewBattleLevel(themeVoidClash.Stage, index);
            // With isNoLimit and no applicable recommendation, morale of 1 or more is added to the
            // battle level. Level 12 with morale 50 fights at 62, and that 62 becomes noLimitLeve
            // for scoring in VoidClashBattleOver.
            int noLimitLeve = 0;
            if (isNoLimit)
            {
                var ltLvItem = theme.GetVoidClashNewLevel(index);
                int recommendLeve = 0;
                if (ltLvItem.Item1 == 1 && ltLvItem.Item2 == 0 && theme.GetVoidClashNewScore(index) == 0)
                {
                    if (theme.Recommend[bossIndex - 1] > newLevelItem.Item1)
                        recommendLeve = theme.Recommend[bossIndex - 1];
                }
            
                if (recommendLeve <= 0)
                {
                    //上次无限等级更新士气（每天7点刷新为50）
                    var valLevel = theme.GetVoidClashAutoLevel(bossIndex);
                    if (valLevel >= 1)
                    {
                        newLevelItem.Item1 += valLevel;
                        noLimitLeve = newLevelItem.Item1;
                    }
                }
            }
            
            // These args go to StartJumpBattle, which runs the battle on the server rather than
            // waiting for the client.
            args.Add("chapter", chapter);
            //召唤怪物等级
            args.Add("lv", newLevelItem.Item1);
            args.Add("bossIndex", bossIndex);
            args.Add("Theme", id);
            args.Add("baseIndex", index);
            args.Add("seed", role.Player.GetBattleSeed(BattleType.VoidClash));
            
            //开始战斗
            var err = await BattleHelper.StartJumpBattle(BattleType.VoidClash, role.Player, args, response);
            // On failure the battle is removed before the error is returned, unlike the skip
            // handler.
            if (err != null)
            {
                //清除战斗信息
                role.Player.RemoveBattle(BattleType.VoidClash);
                return err;
            }

            // The battle data is read before RemoveBattle is called below.
            var jumpLogDb = role.Player.GetBattleDb(BattleType.VoidClash);

            //再次判断活动是否停止
            if (!themeVoidClash.IsBattle)
            {
                // Stopping here leaves the battle registered, because RemoveBattle has not run
                // yet.
                return ResponseUtil.CommonError("Activity_Over");
            }
            
            //统计挑战次数
            theme.JoinTimes++;
            //统计经验/进度
            theme.ProgValue++;

            //清除战斗信息
            role.Player.RemoveBattle(BattleType.VoidClash);
            
            //处理战报
            bool isWin = jumpLogDb.QueryBoolean("iswin");
            var (score, newLevel, look, over) = await VoidClashBattleOver(self, isWin, role, theme,
                index, themeVoidClash.RankDate, id, jumpLogDb, bossIndex, noLimitLeve);
            
            response.Set("iswin", isWin);
            response.Set("ns", score);//分数
            response.Set("s", newLevel);//关卡等级
            response.Set("w", look);//第几波
            // over tells the client whether the patrol ends after this battle (see needOver).
            response.Set("over", over);//是否提前结束
            return response;
            
        }

        #endregion
        
    }
}
