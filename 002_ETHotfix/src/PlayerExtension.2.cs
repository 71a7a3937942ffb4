/*
 * Runs the server side of unit recruitment draws for a Role and packs the results into DData for
 * the caller. TryDraw lets DrawHelper.PreDraw fill each draw slot with either a fixed unit id or a
 * quality. It then resolves every slot through SpecialDraw, wish matching (GetDrawWishCards and
 * DrawWishCard) and weighted pool selection, grants the unit and calls AfterDraw. TryDrawRace and
 * TryDrawRaceKR roll one number per draw against a stacked table of DrawRacePropConfig weights,
 * giving either a unit or an item stack, and advance the guarantee counters held in the by-ref
 * DrawParam. TryDrawShape grants shape pieces from box configs, with minimum-count guarantees kept
 * as role records; all paths store progress in Role records and DrawInfo.
 */
using System;
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public static partial class PlayerExtension
    {
        /// <summary>
        /// Returns a DData holding cards (the final unit id per draw), states (per draw, whether
        /// the role lacked the UnitSkinOwn record for that unit before it was granted) and dimiss
        /// (the ExportBonus output). times sizes every per-draw array, so with times 0 the loop is
        /// skipped and only the pooled-dictionary release, the global record and the result packing
        /// run.
        /// </summary>
        public static DData TryDraw(this Role self, DrawType drawType, int times, ref DrawParam param, string logFrom, UnitRace race = UnitRace.None)
        {

            // One log id is shared by every LogDraw entry of this batch, tying the entries
            // together.
            string logId = ETModel.RadixHelper.UID(IdGenerater.GenerateId());
            DData retDData = new DData();
            int[] resultArray = new int[times];
            ExDrawType[] exDrawTypes = new ExDrawType[times];
            bool[] states = new bool[times];

            // When set, white results go to AutoDimissUnit instead of GiveBonus. In stress mode
            // autoDismiss is always true and every non-white result also skips GiveBonus, so
            // nothing is granted directly.
            bool autoDismiss = self.HasRecord(RA.IsStrengthen) || App.Options.IsStressMode;
            ExDrawType exDrawType;

            // One RandomX instance is threaded through PreDraw, SpecialDraw, DrawWishCard and
            // every Select call.
            RandomX random = RandomX.I;

            //预计算
            int drawTimes = param.NormalTimes;
            // drawTimes is read before PreDraw so it starts from the counter as it stood before
            // this batch. PreDraw gets param by ref, fills resultArray and exDrawTypes for each
            // slot, and returns DrawResult positions that are compared with 1-based draw indexes
            // below.
            DrawResult drawResult = SingleComponent<DrawHelper>.Instance.PreDraw(ref param, resultArray, exDrawTypes, drawType, random);

            // Maps a quality value to its candidate unit ids. Later lookups index it directly with
            // cardQuality.
            Dictionary<int, List<int>> pool = GetDrawPool(self.IsSlotUnlock(201), race);
            // Weights used by every Select call in this batch, taken from the role's lifetime
            // TotalNormalTimes and the drawType.
            Dictionary<int, int> threeUpWeights = DrawUnitPropConfigCategory.Instance.GetDrawWeights(self.DrawInfo.TotalNormalTimes, 3, drawType);


            //提取所有抽卡蹭心愿并等比例修正权重，确定是否武侠命运招募
            int[] wishs = GetDrawWishCards(self, drawType, race, out Dictionary<int, int> quality2num, out Dictionary<int, int> id2quality);
            // Stays null until a multi-draw resolves its first freshly rolled slot, so the first
            // Select call receives null.
            Dictionary<int, int> testCount = null;
            for (int i = 0; i < times; i++)
            {
                // 1-based position of this draw within the batch, the form in which DrawResult,
                // SpecialDraw and the log expect it.
                int idx = i + 1;
                // True when this position matches any of the five positions PreDraw reported. It
                // is only passed on to LogDraw.
                bool vip10ShowHorn = idx == drawResult.GuardSpecial || idx == drawResult.GuardNormal || idx == drawResult.OrangeSSS || idx == drawResult.Dimming || idx == drawResult.OrangeSS;

                // The counter is logged as it stood before this draw. Example: starting at 10,
                // draws 1 and 2 log 10 and 11; if draw 2 resets drawTimes to 0, draw 3 logs 0.
                int logNormalTimes = drawTimes++;
                exDrawType = exDrawTypes[i];
                int unitId = 0; //抽卡ID
                int cardQuality; //抽出的卡的品阶

                // PreDraw stores either a unit id or a quality value in each slot. A value above
                // 66 is treated as a unit id, anything else as a quality.
                bool hasUnitId = resultArray[i] > 66;

                //优先从已选抽卡结果里面选，不进保底，置零保底

                if (hasUnitId)
                {
                    // A preset result resets the running counter and skips SpecialDraw, the wish
                    // roll and pool selection.
                    drawTimes = 0;
                    unitId = resultArray[i];
                    // The quality is looked up so the auto-dismiss check below sees the real
                    // quality of a preset unit.
                    cardQuality = UnitConfigCategory.Instance.GetUnitQuality(unitId);
                }
                else //未选择过
                {
                    // Slot holds the quality that PreDraw rolled.
                    cardQuality = resultArray[i];
                    // SpecialDraw may rewrite cardQuality and exDrawType by ref and may return a
                    // fixed id (0 means no override). Because of this, the quality checks below
                    // must run after it.
                    unitId = SpecialDraw(self, drawType, ref exDrawType, ref cardQuality, times, idx, random, UnitRace.None);
                    // Orange or higher resets the counter, then tries in turn a forced id, a wish
                    // card, and a weighted pick from that quality's pool that also receives
                    // param.ExtProps.
                    if (cardQuality.IsQualityGreaterOrEqual(Quality.Orange))
                    {
                        drawTimes = 0;
                        //武侠命运
                        if (unitId == 0)
                            unitId = DrawWishCard(self, drawType, exDrawType, times, idx, cardQuality, quality2num, id2quality, random);
                        if (unitId == 0)
                            unitId = SingleComponent<DrawHelper>.Instance.Select(self.Player, pool[cardQuality], testCount, threeUpWeights, exDrawType, random, null, param.ExtProps);
                        // Nothing could be picked at orange level: the error is logged and the
                        // quality drops to purple, so the block below retries with the purple wish
                        // roll and the purple pool.
                        if (unitId == 0)
                        {
                            Log.Error($"***{drawType}没有{(Quality)cardQuality}卡池***");
                            cardQuality = (int)Quality.Purple;
                        }
                    }

                    // Reached by non-orange qualities and by the orange fallback above. A wish
                    // roll is tried first, then a plain weighted pick without ExtProps.
                    if (unitId == 0)
                    {
                        //武侠命运 紫橙卡
                        unitId = DrawWishCard(self, drawType, exDrawType, times, idx, cardQuality, quality2num, id2quality, random);
                        if (unitId == 0)
                            unitId = SingleComponent<DrawHelper>.Instance.Select(self.Player, pool[cardQuality], testCount, threeUpWeights, exDrawType, random);
                    }

                    //多抽一张当前看到的参与下次权重判定
                    if (times > 1)
                    {
                        // Rented lazily from Pools and returned after the loop. Single draws never
                        // rent it.
                        if (testCount == null)
                        {
                            testCount = Pools.GetDict<int, int>();
                        }
                        // Each freshly rolled result, including 0, adds one to its id's count.
                        // Preset results are not counted. Later Select calls in the batch receive
                        // these counts.
                        testCount.AddValue(unitId, 1);
                    }
                }
                // The slot is overwritten with the final unit id, so the cards output holds only
                // ids, never qualities.
                resultArray[i] = unitId;
                // Read before GiveBonus below, so it reflects ownership from before this draw.
                states[i] = !self.HasRecord(RA.UnitSkinOwn, unitId);

                // Every SSS result bumps the role's SSSUnitCount record, whichever path produced
                // it.
                if (UnitConfigCategory.Instance.Get(unitId).IsSSS())
                    self.AddRecord(RA.SSSUnitCount);
                // Only positive ids are granted or dismissed and passed to AfterDraw.
                if (unitId > 0)
                {
                    bool autoTakeOut = false;
                    //每一抽都要与逻辑表无关卡，根据品阶大小自动处理  SSR以上可能要自动打成碎片
                    if (autoDismiss)
                    {
                        // Example: with autoDismiss on, a white unit is dismissed; a purple one is
                        // still granted unless stress mode is on.
                        if (cardQuality == (int)Quality.White)
                        {
                            autoTakeOut = true;
                            self.AutoDimissUnit(unitId, cardQuality, logFrom);
                        }
                        else
                            autoTakeOut = App.Options.IsStressMode;
                    }
                    if (!autoTakeOut)
                    {
                        self.GiveBonus(unitId, 1, logFrom);
                    }
                    // race is not passed here, so AfterDraw runs with UnitRace.None.
                    AfterDraw(self, drawType, exDrawType, unitId);
                }

                // Announcement rules per horn type; None announces nothing.
                switch (param.HornType)
                {
                    case HornType.None:
                        break;
                    case HornType.ThemeDraw:
                        // Theme draws announce only when the unit equals param.SpecialCard, preset
                        // or not.
                        if (unitId == param.SpecialCard)
                            ServerHorn(self.Player, param.HornType, self.Name, unitId, (int)drawType);
                        break;
                    case HornType.DrawPurple:
                    default:
                        // DrawPurple and any other type announce only freshly rolled slots, never
                        // PreDraw presets, and pass false as HornDraw's last argument.
                        if (!hasUnitId)
                            HornDraw(self.Player, param.HornType, self.Name, (int)drawType, unitId, cardQuality, false);
                        break;
                }

                //打log
                DA.LogDraw(self.Player, logId, param.LogCamp, times, wishs, idx, unitId, vip10ShowHorn, logNormalTimes, drawTimes, param.IsFree);
            }
            // Returns the three dictionaries rented in this call to Pools; each may still be null
            // if it was never rented.
            Pools.Release(testCount);
            Pools.Release(id2quality);
            Pools.Release(quality2num);
            // Score draws are left out of the global DrawUnit count; all other types add times.
            if (drawType != DrawType.Score)
                self.Player.AddGlobalAttrRecord(GlobalAttrRequire.DrawUnit, times);

            retDData.Set(DKey.cards, resultArray);
            retDData.Set(DKey.states, states);
            // ExportBonus output from after every grant and dismissal in the loop.
            retDData.Set(DKey.dimiss, self.ExportBonus());

            //api
            if (VER.EnableChargeRecord && param.CostItem > 0)
                Api.LogRecord.SendDraw(self.ActorId, param.ThemeId, param.Version, param.CostItem, param.CostNum, resultArray);

            // Returned after the optional charge-record call, which only runs when
            // EnableChargeRecord is on and CostItem is positive.
            return retDData;
        }


        //武侠命运
        /// <summary>
        /// 提取所有抽卡蹭心愿
        /// </summary>
        /// <param name="self"></param>
        /// <param name="drawType"></param>
        /// <param name="race"></param>
        /// <param name="quality2num"></param>
        /// <param name="id2quality"></param>
        /// <returns></returns>
        static int[] GetDrawWishCards(Role self, DrawType drawType, UnitRace race, out Dictionary<int, int> quality2num, out Dictionary<int, int> id2quality)
        {
            // Only Normal draws use wishes. For the role's wish list of this race it builds
            // quality2num (wish count per quality) and id2quality (wish id to quality), skipping
            // ids without a UnitConfig. Example: wishes A and B orange, C purple give {orange:2,
            // purple:1}. Both outputs stay null when no wish has a config, and the returned array
            // still holds skipped ids, since it is only used for logging.
            quality2num = null;
            id2quality = null;
            if (drawType == DrawType.Normal)
            {
                var wishs = self.DrawInfo.GetRaceWishs((int)race);
                if (wishs != null)
                {
                    foreach (var id in wishs)
                    {
                        UnitConfig config = UnitConfigCategory.Instance.Get(id);
                        if (null == config)
                            continue;
                        quality2num ??= Pools.GetDict<int, int>();
                        quality2num.AddValue(config.Quality, 1);

                        id2quality ??= Pools.GetDict<int, int>();
                        id2quality[id] = config.Quality;
                    }
                }
                // The raw wish list is returned even when the dictionaries stay null.
                return wishs;
            }
            // Non-Normal draws return null and leave both outputs null, so DrawWishCard returns 0
            // for them.
            return null;
        }



        //武侠命运
        /// <summary>
        /// 武侠命运出一张心愿卡，如果有多张递减
        /// </summary>
        /// <param name="self"></param>
        /// <param name="drawType"></param>
        /// <param name="exDrawType"></param>
        /// <param name="times"></param>
        /// <param name="index"></param>
        /// <param name="quality"></param>
        /// <param name="quality2num"></param>
        /// <param name="id2quality"></param>
        /// <param name="random"></param>
        /// <returns></returns>
        static int DrawWishCard(Role self, DrawType drawType, ExDrawType exDrawType, int times, int index, int quality,
           Dictionary<int, int> quality2num, Dictionary<int, int> id2quality, RandomX random)
        {
            // Returns 0 when no wish of this quality exists or the roll misses, and the caller
            // then falls back to the pool.
            int drawId = 0;

            if (quality2num != null && quality2num.TryGetValue(quality, out int num))
            {
                int realProp;
                if (quality == (int)Quality.Orange)
                {
                    // Orange uses base 30 plus the role's stored DrawWishPurpleProp bonus, which
                    // grows on misses and clears on hits.
                    realProp = 30 + self.DrawInfo.DrawWishPurpleProp;
                }
                else
                {
                    realProp = 75;
                }
                // Chance scales with the number of wishes at this quality, using integer division.
                // Example: orange with bonus 10 and 2 wishes gives (30+10)*2/4 = 20; purple with 1
                // wish gives 75*1/4 = 18.
                realProp = realProp * num / 4; //修正概率
                int result = random.Next(100);
                // A roll from Next(100) is compared with realProp as a percentage; a realProp of
                // 100 or more always hits.
                if (result < realProp)  //蹭命运
                {
                    // Picks the idx-th wish of this quality in id2quality's enumeration order. The
                    // decrement comes before the test, so idx 0 takes the first match. Example:
                    // idx 1 skips the first match (idx becomes 0) and takes the second (idx
                    // becomes -1).
                    int idx = random.Next(num);
                    foreach (var kv in id2quality)
                    {
                        if (kv.Value != quality)
                            continue;
                        if (--idx < 0)
                        {
                            drawId = kv.Key;
                            break;
                        }
                    }
                    if (quality == (int)Quality.Orange)
                    {
                        // An orange hit clears the stored bonus.
                        self.DrawInfo.DrawWishPurpleProp = 0;
                    }
                }
                else
                {
                    if (quality == (int)Quality.Orange)
                    {
                        // Each orange miss raises the next orange chance. Example with one wish:
                        // 30*1/4 = 7, then after one miss 40*1/4 = 10.
                        self.DrawInfo.DrawWishPurpleProp += 10;
                    }
                }
            }
            return drawId;
        }



        /// <returns>返回特别指定的ID，如果为0则正常按概率返回</returns>
        static int SpecialDraw(Role self, DrawType drawType, ref ExDrawType exDrawType, ref int quality, int times, int index, RandomX random, UnitRace race = UnitRace.None)
        {
            // Returns a forced unit id or 0, and may rewrite exDrawType and quality by ref.
            // Callers read both after the call.
            int id = 0;
            // The role's first single Normal draw is forced to green with no extra type, and a
            // record makes this happen once. It returns 0, so the caller picks from the green
            // pool.
            if (drawType == DrawType.Normal && times == 1 && !self.HasRecord(RA.IntrusiveDraw1))
            {//第一次抽卡必出绿卡  !不用特殊处理 为了绿卡返回无额外概率计算
                exDrawType = ExDrawType.None;
                quality = (int)Quality.Green;
                self.SetRecord(RA.IntrusiveDraw1, true);
            }
            else
            {
                // First orange of each exDrawType kind on Normal draws: the IronMan record, keyed
                // by exDrawType, is false until a forced pick of that kind has been made.
                if (drawType == DrawType.Normal && quality == (int)Quality.Orange)
                {
                    bool specialDraw = !self.HasRecord(Env.RecordDraw.IronMan, (int)exDrawType);
                    // Once used, an SSS pick can be forced one more time while the role has fewer
                    // than 500 normal draws. The used count is read before it is incremented, so
                    // only a count of 0 qualifies, and every pass here increments it.
                    if (!specialDraw && exDrawType == ExDrawType.SSS && self.DrawInfo.TotalNormalTimes < 500)
                    {
                        int recordNum = self.GetRecord(RA.DrawIronManUsedCount, (int)exDrawType);
                        specialDraw = recordNum < 1;
                        self.AddRecord(RA.DrawIronManUsedCount, (int)exDrawType);
                    }
                    if (specialDraw)
                    {
                        {
                            int[] specialRet;
                            // Each kind draws from its own fixed CommonConfig list; unlisted kinds
                            // use DrawFirstOrange.
                            switch (exDrawType)
                            {
                                case ExDrawType.SS:
                                    specialRet = CommonConfig.DrawFirstOrangeSS;
                                    break;
                                case ExDrawType.SSS:
                                    specialRet = CommonConfig.DrawFirstOrangeSSS;
                                    break;
                                case ExDrawType.Dimming:
                                    specialRet = CommonConfig.DrawFirstOrangeDimming;
                                    break;
                                default:
                                    specialRet = CommonConfig.DrawFirstOrange;
                                    break;
                            }
                            id = random.SelectItem(specialRet);
                        }
                        // The record is set and the method returns at once, so the Race checks
                        // below never run in the same call.
                        self.SetRecord(Env.RecordDraw.IronMan, (int)exDrawType, true);
                        return id;
                    }
                }


                //血战必出
                if (drawType == DrawType.Race && self.DrawInfo.TotalRaceTimes + index >= 5 && !self.HasRecord(Env.Record.FirstReplacedRaceDraw))
                {
                    // Race draws: the first time lifetime race draws plus this batch position
                    // reach 5, a Dimming orange is forced from RaceDrawFirstCard. Example:
                    // TotalRaceTimes 3 with index 2 gives 5 and triggers it.
                    exDrawType = ExDrawType.Dimming;
                    quality = (int)Quality.Orange;
                    self.SetRecord(Env.Record.FirstReplacedRaceDraw, true);
                    id = random.SelectItem(CommonConfig.RaceDrawFirstCard);
                }
                else if (drawType == DrawType.Race && !self.HasRecord(Env.Record.LastDimmingAll) && SingleComponent<CollectionUtil>.Instance.IsDimmingRace(race))
                {
                    // Second forced Dimming for dimming races. The threshold comes from
                    // random2.Select between the two RaceDrawSecondCount entries, using a separate
                    // RandomX obtained with the actor id and disposed after use.
                    int count = 0;
                    using (RandomX random2 = RandomX.Get(self.ActorId))
                    {
                        count = random2.Select(CommonConfig.RaceDrawSecondCount[0], CommonConfig.RaceDrawSecondCount[1]);
                    }
                    // Fires once GuardDimmingRaceTimes reaches the threshold; the LastDimmingAll
                    // record then blocks this branch for good.
                    if (self.DrawInfo.GuardDimmingRaceTimes >= count)
                    {
                        exDrawType = ExDrawType.Dimming;
                        quality = (int)Quality.Orange;
                        self.SetRecord(Env.Record.LastDimmingAll, true);
                        id = random.SelectItem(CommonConfig.RaceDrawSecondCard);
                    }
                }
            }
            // 0 means no override, and callers then roll normally.
            return id;
        }


        /// <summary>
        /// Sets race-draw milestone records when a Race result's unit force is Dimming, so a
        /// milestone reached naturally is not forced again later by SpecialDraw. Each branch
        /// returns after setting its record, so one unit sets at most one record. exDrawType is not
        /// read.
        /// </summary>
        static void AfterDraw(Role self, DrawType drawType, ExDrawType exDrawType, int card, UnitRace race = UnitRace.None)
        {
            UnitConfig unitConfig = UnitConfigCategory.Instance.Get(card);
            if (unitConfig == null)
            {
                // An id without config is logged and no record changes.
                Log.Error($"招募到了错误的卡片：{card}");
                return;
            }

            if (drawType == DrawType.Race)
            {
                // First milestone: set by any Dimming unit from a Race draw, whatever the race.
                if (!self.HasRecord(Env.Record.FirstReplacedRaceDraw) && unitConfig.GetUnitForce() == UnitForce.Dimming)
                {
                    self.SetRecord(Env.Record.FirstReplacedRaceDraw, true);
                    return;
                }

                // Needs race to count as a dimming race; calls that pass UnitRace.None rely on
                // IsDimmingRace's result for None.
                if (!self.HasRecord(Env.Record.LastDimmingAll) && unitConfig.GetUnitForce() == UnitForce.Dimming && SingleComponent<CollectionUtil>.Instance.IsDimmingRace(race))
                {
                    self.SetRecord(Env.Record.LastDimmingAll, true);
                    return;
                }

                // Because the branches above return, on a Dimming unit in a dimming race this
                // record is set only after the first two are already present. TryDrawRace's
                // config-2 guarantee reads it.
                if (!self.HasRecord(Env.Record.SssBountyAndRecord) && unitConfig.GetUnitForce() == UnitForce.Dimming && SingleComponent<CollectionUtil>.Instance.IsDimmingRace(race))
                {
                    self.SetRecord(Env.Record.SssBountyAndRecord, true);
                }
            }
        }


        /// <summary>
        /// Returns items (unit or item id per draw, 0 when nothing hit) and num (1 for a unit, the
        /// stack size for an item). Each draw rolls random.Next(GetTotalProp()) and walks
        /// cumulative bands in this order: Dimming, guarantee, SSS, SS, orange, quality item,
        /// orange chips, purple hero, purple chips. param.NormalTimes and SpecialTimes are per-draw
        /// counters written back to the caller.
        /// </summary>
        public static DData TryDrawRace(this Role self, int times, ref DrawParam param, string logFrom, UnitRace race)
        {
            string logId = ETModel.RadixHelper.UID(IdGenerater.GenerateId());
            DData retDData = new DData();
            int[] resultArray = new int[times];
            int[] counts = new int[times];

            ExDrawType exDrawType;
            RandomX random = RandomX.I;

            Dictionary<int, List<int>> pool2;

            // Dimming pool, used by the Dimming band for every race and by every band when config
            // 2 is chosen.
            Dictionary<int, List<int>> overPool = GetDimmingDrawPool(self.IsSlotUnlock(201));

            // Weights come from TotalNormalTimes but with DrawType.Race; purple picks pass null
            // instead.
            Dictionary<int, int> threeUpWeights = DrawUnitPropConfigCategory.Instance.GetDrawWeights(self.DrawInfo.TotalNormalTimes, 3, DrawType.Race);

            DrawRacePropConfig config;
            // Demigod and Darkin use config 2 and draw every band from overPool; the later
            // config.Id == 2 checks mark this path. Other races use config 1 and their own race
            // pool.
            if (race == UnitRace.Demigod || race == UnitRace.Darkin)
            {
                config = DrawRacePropConfigCategory.Instance.Get(2);
                pool2 = overPool;
            }
            else
            {
                config = DrawRacePropConfigCategory.Instance.Get(1);
                pool2 = GetDrawPool(self.IsSlotUnlock(201), race);
            }

            Dictionary<int, int> testCount = null;
            for (int i = 0; i < times; i++)
            {
                // Post-increment: drawTimes keeps the value before this draw for the log, while
                // NormalTimes already includes this draw when compared with NormalGuard.
                int drawTimes = param.NormalTimes++;

                // Counts toward the orange-chip guarantee checked against SpecialGuard.
                param.SpecialTimes++;

                int unitId = 0;
                int money = 0;
                int moneyCount = 0;
                int intrusiveId = 0;
                exDrawType = ExDrawType.None;
                // intrusiveId is passed as SpecialDraw's quality, so a forced pick sets it to
                // Orange and exDrawType to Dimming. Only SpecialDraw's Race checks apply here.
                unitId = SpecialDraw(self, DrawType.Race, ref exDrawType, ref intrusiveId, times, i + 1, random, race);
                // Forced picks are flagged for the log.
                bool logShowHorn = unitId != 0;
                int guardNormalProp = config.SSSOrangeHeroProp;
                if (param.NormalTimes < config.DynamicTimes)
                {
                    // The SSS band grows with NormalTimes until DynamicTimes is reached. Example:
                    // SSSOrangeHeroProp 100, DynamicTimes 50, NormalTimes 10 gives 100/50*10 = 20.
                    guardNormalProp = config.SSSOrangeHeroProp / Math.Max(1, config.DynamicTimes) * param.NormalTimes;
                }

                int prop = config.GetTotalProp();
                // One roll per draw; each band below compares it with a running total of weights.
                int randomNumber = random.Next(prop);
                bool hasUnitId = false;
                if (unitId == 0)
                {
                    int totalProps = config.DimmingProp;
                    // && binds tighter than ||, so this hits on the Dimming band or whenever
                    // exDrawType already says Dimming.
                    if (config.DimmingProp != 0 && randomNumber < totalProps || exDrawType == ExDrawType.Dimming)
                    {
                        intrusiveId = (int)Quality.Orange;
                        unitId = SingleComponent<DrawHelper>.Instance.Select(self.Player, overPool[intrusiveId], testCount, threeUpWeights, ExDrawType.Dimming, random);
                        // Any SSS-or-higher result restarts the guarantee counter.
                        param.NormalTimes = 0; //SSS及之上保底重置
                    }
                    else if (param.NormalGuard > 0 && param.NormalTimes >= param.NormalGuard) //保底
                    {
                        // Guarantee: NormalGuard 0 disables it; otherwise it fires once
                        // NormalTimes reaches NormalGuard, for example on the 80th draw since the
                        // last reset with NormalGuard 80.
                        logShowHorn = true;
                        if (config.Id == 2)
                        {
                            param.SpecialTimes = 0;
                            // Config 2 gives a unit when Select returns 0, when the previous
                            // guarantee paid an item (GuardDimmingRaceMat), or while
                            // SssBountyAndRecord is unset. Otherwise it pays a Dimming orange
                            // quality item and sets the flag, so the next guarantee is always a
                            // unit.
                            if (random.Select(config.GuardProp, -1) == 0 || self.DrawInfo.GuardDimmingRaceMat || !self.HasRecord(Env.Record.SssBountyAndRecord))
                            {
                                intrusiveId = (int)Quality.Orange;
                                exDrawType = ExDrawType.Dimming;
                                unitId = SingleComponent<DrawHelper>.Instance.Select(self.Player, pool2[intrusiveId], testCount, threeUpWeights, exDrawType, random);
                                param.NormalTimes = 0; //SSS及之上保底重置
                                self.DrawInfo.GuardDimmingRaceMat = false;
                            }
                            else
                            {
                                moneyCount = 1;
                                money = ItemConfigCategory.Instance.GetUnitQualityItemByRaceAndQuality(UnitRace.Dimming, Quality.Orange);
                                param.NormalTimes = 0;//SSS及之上保底重置
                                self.DrawInfo.GuardDimmingRaceMat = true;
                            }
                        }
                        else
                        {
                            // Config 1 guarantees always give an SSS orange from the race pool.
                            intrusiveId = (int)Quality.Orange;
                            exDrawType = ExDrawType.SSS;
                            unitId = SingleComponent<DrawHelper>.Instance.Select(self.Player, pool2[intrusiveId], testCount, threeUpWeights, exDrawType, random);
                            param.NormalTimes = 0; //SSS及之上保底重置
                        }
                    }
                    else
                    {
                        // Bands stack. Example: Dimming 5 and SSS 20 make rolls 5 to 24 hit this
                        // band.
                        totalProps += guardNormalProp;
                        if (guardNormalProp != 0 && randomNumber < totalProps)
                        {
                            intrusiveId = (int)Quality.Orange;
                            // Config 2 labels this band Dimming, config 1 SSS.
                            exDrawType = config.Id == 2 ? ExDrawType.Dimming : ExDrawType.SSS;
                            unitId = SingleComponent<DrawHelper>.Instance.Select(self.Player, pool2[intrusiveId], testCount, threeUpWeights, exDrawType, random);
                            param.NormalTimes = 0; //SSS及之上保底重置
                            if (config.Id == 2)
                            {
                                // A natural hit also clears the item flag, so the next config-2
                                // guarantee is decided by Select and the bounty record alone.
                                self.DrawInfo.GuardDimmingRaceMat = false;
                                param.SpecialTimes = 0;
                            }
                        }
                        else
                        {
                            totalProps += config.SSOrangeHeroProp;

                            if (config.SSOrangeHeroProp != 0 && randomNumber < totalProps)
                            {
                                intrusiveId = (int)Quality.Orange;
                                // SS is only passed to Select; exDrawType stays None for
                                // AfterDraw.
                                unitId = SingleComponent<DrawHelper>.Instance.Select(self.Player, pool2[intrusiveId], testCount, threeUpWeights, ExDrawType.SS, random);
                            }
                            else
                            {
                                totalProps += config.OrangeHeroProp;

                                if (config.OrangeHeroProp != 0 && randomNumber < totalProps)
                                {
                                    intrusiveId = (int)Quality.Orange;
                                    unitId = SingleComponent<DrawHelper>.Instance.Select(self.Player, pool2[intrusiveId], testCount, threeUpWeights, ExDrawType.None, random);
                                }
                                else
                                {
                                    totalProps += config.QualityItemProp;

                                    if (config.QualityItemProp != 0 && randomNumber < totalProps)
                                    {
                                        // Quality item band: one item, Dimming orange for config 2
                                        // (which also resets SpecialTimes), otherwise the race's
                                        // orange item.
                                        moneyCount = 1;
                                        if (config.Id == 2)
                                        {
                                            money = ItemConfigCategory.Instance.GetUnitQualityItemByRaceAndQuality(UnitRace.Dimming, Quality.Orange);
                                            param.SpecialTimes = 0;
                                        }
                                        else
                                        {
                                            money = ItemConfigCategory.Instance.GetUnitQualityItemByRaceAndQuality(race, Quality.Orange);
                                        }
                                    }
                                    else
                                    {
                                        totalProps += config.OrangeChipProp;
                                        // Orange soul stones, either by band or by the
                                        // SpecialGuard guarantee; a SpecialGuard of 0 disables the
                                        // guarantee.
                                        if ((config.OrangeChipProp != 0 && randomNumber < totalProps) ||
                                            (param.SpecialGuard != 0 && param.SpecialTimes >= param.SpecialGuard))
                                        {
                                            moneyCount = config.OrangeChipCount;
                                            if (config.Id == 2)
                                            {
                                                money = ItemConfigCategory.Instance.GetRandomDimmingSoulStone(random);
                                                // Only a guaranteed stone is flagged for the log.
                                                if (param.SpecialGuard != 0 && param.SpecialTimes >= param.SpecialGuard)
                                                    logShowHorn = true;
                                                param.SpecialTimes = 0;
                                            }
                                            else
                                            {
                                                // Config 1 chips do not reset SpecialTimes here.
                                                money = ItemConfigCategory.Instance.GetRaceSoulStone(race, Quality.Orange);
                                            }
                                        }
                                        else
                                        {
                                            totalProps += config.PurpleHeroProp;
                                            if (config.PurpleHeroProp != 0 && randomNumber < totalProps)
                                            {
                                                intrusiveId = (int)Quality.Purple;
                                                // Purple picks pass null weights.
                                                unitId = SingleComponent<DrawHelper>.Instance.Select(self.Player, pool2[intrusiveId], testCount, null, ExDrawType.None, random);
                                            }
                                            else
                                            {
                                                totalProps += config.PurpleChipProp;
                                                if (config.PurpleChipProp != 0 && randomNumber <= prop)
                                                {
                                                    // Final band: purple race soul stones in
                                                    // PurpleChipCount.
                                                    moneyCount = config.PurpleChipCount;
                                                    money = ItemConfigCategory.Instance.GetRaceSoulStone(race, Quality.Purple);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else //命运安排
                {
                    // SpecialDraw forced a unit. It is marked preset for the horn, NormalTimes
                    // resets, and SpecialGuard becomes 0, which turns off the chip guarantee for
                    // the rest of the batch and, through ref, for the caller.
                    hasUnitId = true;
                    param.NormalTimes = 0; //SSS及之上保底重置
                    param.SpecialGuard = 0;
                }
                if (times > 1)
                {
                    if (testCount == null)
                    {
                        testCount = Pools.GetDict<int, int>();
                    }
                    // Every result, including 0 and item draws, adds a count under its unit id for
                    // later Select calls.
                    testCount.AddValue(unitId, 1);
                }
                // A unit takes precedence over an item; when both stay 0 the slot keeps 0 and
                // nothing is granted.
                if (unitId > 0)
                {
                    self.GiveBonus(unitId, 1, logFrom);
                    resultArray[i] = unitId;
                    counts[i] = 1;
                    // race is passed, so dimming-race milestones can be recorded.
                    AfterDraw(self, DrawType.Race, exDrawType, unitId, race);
                }
                else if (money > 0)
                {
                    self.GiveBonus(money, moneyCount, logFrom);
                    resultArray[i] = money;
                    counts[i] = moneyCount;
                }


                // Announced for every draw with type 1, intrusiveId as the quality, and hasUnitId
                // marking forced picks.
                HornDraw(self.Player, param.HornType, self.Name, 1, unitId, intrusiveId, hasUnitId);
                // Logs the unit or item id with the counter before this draw and after any reset.
                DA.LogDraw(self.Player, logId, param.LogCamp, times, null, i + 1, unitId > 0 ? unitId : money, logShowHorn, drawTimes, param.NormalTimes, param.IsFree);


            }
            // Returns the rented dictionary, which is null for single draws.
            Pools.Release(testCount);

            retDData.Set(DKey.items, resultArray);
            retDData.Set(DKey.num, counts);

            // Every race draw counts toward the global DrawUnit record.
            self.Player.AddGlobalAttrRecord(GlobalAttrRequire.DrawUnit, times);

            return retDData;
        }

        /// <summary>
        /// Same band walk as TryDrawRace, with two differences. The SSS band always uses the full
        /// SSSOrangeHeroProp, with no DynamicTimes scaling. GuardDimmingRaceMat is never read or
        /// written, so the config-2 guarantee gives a unit only when Select returns 0 or
        /// SssBountyAndRecord is unset.
        /// </summary>
        public static DData TryDrawRaceKR(this Role self, int times, ref DrawParam param, string logFrom, UnitRace race)
        {
            string logId = ETModel.RadixHelper.UID(IdGenerater.GenerateId());
            DData retDData = new DData();

            int[] resultArray = new int[times];
            int[] counts = new int[times];

            ExDrawType exDrawType;
            RandomX random = RandomX.I;

            Dictionary<int, List<int>> pool;
            Dictionary<int, List<int>> overPool = GetDimmingDrawPool(self.IsSlotUnlock(201));

            Dictionary<int, int> threeUpWeights = DrawUnitPropConfigCategory.Instance.GetDrawWeights(self.DrawInfo.TotalNormalTimes, 3, DrawType.Race);

            DrawRacePropConfig config;
            if (race == UnitRace.Demigod || race == UnitRace.Darkin)
            {
                config = DrawRacePropConfigCategory.Instance.Get(2);
                pool = overPool;
            }
            else
            {
                config = DrawRacePropConfigCategory.Instance.Get(1);
                pool = GetDrawPool(self.IsSlotUnlock(201), race);
            }

            Dictionary<int, int> testCount = null;
            for (int i = 0; i < times; i++)
            {
                // drawTimes keeps the pre-increment value for the log; NormalTimes now includes
                // this draw for the guarantee check.
                int drawTimes = param.NormalTimes++;
                param.SpecialTimes++;

                int unitId = 0;
                int money = 0;
                int moneyCount = 0;
                int intrusiveId = 0;
                exDrawType = ExDrawType.None;
                // Forced picks set intrusiveId to Orange and exDrawType to Dimming through the ref
                // arguments.
                unitId = SpecialDraw(self, DrawType.Race, ref exDrawType, ref intrusiveId, times, i + 1, random, race);
                bool logShowHorn = unitId != 0;
                // Fixed weight: this band does not grow with NormalTimes.
                int guardNormalProp = config.SSSOrangeHeroProp;
                int prop = config.GetTotalProp();
                int randomNumber = random.Next(prop);
                bool hasUnitId = false;
                if (unitId == 0)
                {
                    int totalProps = config.DimmingProp;
                    if (config.DimmingProp != 0 && randomNumber < totalProps || exDrawType == ExDrawType.Dimming)
                    {
                        intrusiveId = (int)Quality.Orange;
                        unitId = SingleComponent<DrawHelper>.Instance.Select(self.Player, overPool[intrusiveId], testCount, threeUpWeights, ExDrawType.Dimming, random);
                        param.NormalTimes = 0; //SSS及之上保底重置
                    }
                    else if (param.NormalGuard > 0 && param.NormalTimes >= param.NormalGuard) //保底
                    {
                        logShowHorn = true;
                        if (config.Id == 2)
                        {
                            param.SpecialTimes = 0;
                            // Without the item-flag condition, consecutive guarantees can each pay
                            // the item once SssBountyAndRecord is set.
                            if (random.Select(config.GuardProp, -1) == 0 || !self.HasRecord(Env.Record.SssBountyAndRecord))
                            {
                                intrusiveId = (int)Quality.Orange;
                                exDrawType = ExDrawType.Dimming;
                                unitId = SingleComponent<DrawHelper>.Instance.Select(self.Player, pool[intrusiveId], testCount, threeUpWeights, exDrawType, random);
                                param.NormalTimes = 0; //SSS及之上保底重置
                            }
                            else
                            {
                                // Item branch of the guarantee; the counter still resets.
                                moneyCount = 1;
                                money = ItemConfigCategory.Instance.GetUnitQualityItemByRaceAndQuality(UnitRace.Dimming, Quality.Orange);
                                param.NormalTimes = 0;//SSS及之上保底重置
                            }
                        }
                        else
                        {
                            intrusiveId = (int)Quality.Orange;
                            exDrawType = ExDrawType.SSS;
                            unitId = SingleComponent<DrawHelper>.Instance.Select(self.Player, pool[intrusiveId], testCount, threeUpWeights, exDrawType, random);
                            param.NormalTimes = 0; //SSS及之上保底重置
                        }
                    }
                    else
                    {
                        totalProps += guardNormalProp;
                        if (guardNormalProp != 0 && randomNumber < totalProps)
                        {
                            intrusiveId = (int)Quality.Orange;
                            exDrawType = config.Id == 2 ? ExDrawType.Dimming : ExDrawType.SSS;
                            unitId = SingleComponent<DrawHelper>.Instance.Select(self.Player, pool[intrusiveId], testCount, threeUpWeights, exDrawType, random);
                            param.NormalTimes = 0; //SSS及之上保底重置
                            if (config.Id == 2)
                            {
                                // A natural SSS-band hit on config 2 resets only SpecialTimes; no
                                // item flag is touched.
                                param.SpecialTimes = 0;
                            }
                        }
                        else
                        {
                            totalProps += config.SSOrangeHeroProp;

                            if (config.SSOrangeHeroProp != 0 && randomNumber < totalProps)
                            {
                                intrusiveId = (int)Quality.Orange;
                                unitId = SingleComponent<DrawHelper>.Instance.Select(self.Player, pool[intrusiveId], testCount, threeUpWeights, ExDrawType.SS, random);
                            }
                            else
                            {
                                totalProps += config.OrangeHeroProp;

                                if (config.OrangeHeroProp != 0 && randomNumber < totalProps)
                                {
                                    intrusiveId = (int)Quality.Orange;
                                    unitId = SingleComponent<DrawHelper>.Instance.Select(self.Player, pool[intrusiveId], testCount, threeUpWeights, ExDrawType.None, random);
                                }
                                else
                                {
                                    totalProps += config.QualityItemProp;

                                    if (config.QualityItemProp != 0 && randomNumber < totalProps)
                                    {
                                        moneyCount = 1;
                                        if (config.Id == 2)
                                        {
                                            money = ItemConfigCategory.Instance.GetUnitQualityItemByRaceAndQuality(UnitRace.Dimming, Quality.Orange);
                                            param.SpecialTimes = 0;
                                        }
                                        else
                                        {
                                            money = ItemConfigCategory.Instance.GetUnitQualityItemByRaceAndQuality(race, Quality.Orange);
                                        }
                                    }
                                    else
                                    {
                                        totalProps += config.OrangeChipProp;
                                        if ((config.OrangeChipProp != 0 && randomNumber < totalProps) ||
                                            (param.SpecialGuard != 0 && param.SpecialTimes >= param.SpecialGuard))
                                        {
                                            moneyCount = config.OrangeChipCount;
                                            if (config.Id == 2)
                                            {
                                                money = ItemConfigCategory.Instance.GetRandomDimmingSoulStone(random);
                                                if (param.SpecialGuard != 0 && param.SpecialTimes >= param.SpecialGuard)
                                                    logShowHorn = true;
                                                param.SpecialTimes = 0;
                                            }
                                            else
                                            {
                                                money = ItemConfigCategory.Instance.GetRaceSoulStone(race, Quality.Orange);
                                            }
                                        }
                                        else
                                        {
                                            totalProps += config.PurpleHeroProp;
                                            if (config.PurpleHeroProp != 0 && randomNumber < totalProps)
                                            {
                                                intrusiveId = (int)Quality.Purple;
                                                unitId = SingleComponent<DrawHelper>.Instance.Select(self.Player, pool[intrusiveId], testCount, null, ExDrawType.None, random);
                                            }
                                            else
                                            {
                                                totalProps += config.PurpleChipProp;

                                                if (config.PurpleChipProp != 0 && randomNumber <= prop)
                                                {
                                                    moneyCount = config.PurpleChipCount;
                                                    money = ItemConfigCategory.Instance.GetRaceSoulStone(race, Quality.Purple);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else //命运安排
                {
                    // Forced pick: counter reset, and the chip guarantee is turned off for the
                    // rest of the batch and for the caller.
                    hasUnitId = true;
                    param.NormalTimes = 0; //SSS及之上保底重置
                    param.SpecialGuard = 0;
                }
                if (times > 1)
                {
                    if (testCount == null)
                    {
                        testCount = Pools.GetDict<int, int>();
                    }
                    testCount.AddValue(unitId, 1);
                }
                if (unitId > 0)
                {
                    self.GiveBonus(unitId, 1, logFrom);
                    resultArray[i] = unitId;
                    counts[i] = 1;
                    AfterDraw(self, DrawType.Race, exDrawType, unitId, race);
                }
                else if (money > 0)
                {
                    self.GiveBonus(money, moneyCount, logFrom);
                    resultArray[i] = money;
                    counts[i] = moneyCount;
                }


                // Same announcement and log calls as TryDrawRace.
                HornDraw(self.Player, param.HornType, self.Name, 1, unitId, intrusiveId, hasUnitId);
                DA.LogDraw(self.Player, logId, param.LogCamp, times, null, i + 1, unitId > 0 ? unitId : money, logShowHorn, drawTimes, param.NormalTimes, param.IsFree);
            }
            Pools.Release(testCount);
            retDData.Set(DKey.items, resultArray);
            retDData.Set(DKey.num, counts);
            self.Player.AddGlobalAttrRecord(GlobalAttrRequire.DrawUnit, times);
            return retDData;
        }

        /// <summary>
        /// Returns one DData per granted piece, each added by GiveShapeDrawBonus. minCount is
        /// loaded from and saved back to ShapeDrawTwoMinCount. minCount2 is only a local copy; the
        /// ShapeDrawMinCount record is advanced by times at the end regardless.
        /// </summary>
        public static List<DData> TryDrawShape(this Role self, int times, bool isTutorial, bool isDiamond, string logFrom)
        {
            // Set when TryBonusMinShape fires inside a multi-draw, and only passed to the
            // shape-draw log.
            bool needSkipQuickChouka = false;
            int minCount = self.GetRecord(Env.Record.ShapeDrawTwoMinCount);

            List<DData> dDatas = new List<DData>();
            // Main box (2500) used for every regular shape draw.
            var config = BoxConfigCategory.Instance.GetConfig(2500);
            int minCount2 = self.GetRecord(RA.ShapeDrawMinCount);
            if (times > 1)
            {
                // Per-item weights for this batch, seeded from the box items; the Clear helpers
                // below adjust them.
                Dictionary<BoxConfig, int> posItems = Pools.GetDict<BoxConfig, int>();
                var items = config.GetItems();
                foreach (var item in items)
                {
                    posItems.Add(item, item.Weight);
                }

                // For multi-draws the main loop runs times-1 draws and the last is reserved for
                // box 2501. Once a high reward appears, total becomes times and the loop itself
                // makes the last draw. Example: times 10 runs 9, or all 10 after a hit.
                int total = times - 1;
                bool got = false;
                int purple = 0;
                int orange = 0;
                for (int i = 0; i < total; i++)
                {
                    // The min2 guarantee is checked first and, when it grants, also advances
                    // minCount.
                    if (TryBonusMin2Shape(self, ++minCount2, dDatas, logFrom))
                    {
                        minCount++;
                        continue;
                    }
                    // The min guarantee resets minCount and counts as a purple toward the
                    // two-purple limit.
                    if (TryBonusMinShape(self, ++minCount, dDatas, logFrom))
                    {
                        minCount = 0;
                        purple++;
                        needSkipQuickChouka = true;
                        continue;
                    }
                    (int, int) idNum = GetShapeDrawConfig(posItems);
                    // Quality of the rolled item; the checks below read it.
                    Quality equipQuality = ItemConfigCategory.Instance.GetItemQuality(idNum.Item1);
                    // First high reward in the batch: a purple one bumps DrawUnitRespectiveSsr,
                    // and the weights are passed to ClearShapeDrawWeight.
                    if (!got && CheckHigherShapeReward(idNum.Item1, idNum.Item2))
                    {
                        if (ItemConfigCategory.Instance.GetItemQuality(idNum.Item1) == Quality.Purple)
                        {
                            self.AddRecord(RA.DrawUnitRespectiveSsr);
                        }
                        got = true;
                        total = times;
                        ClearShapeDrawWeight(posItems);
                    }
                    // A full-shape roll resets minCount. After the second purple the purple
                    // weights are cleared, and after the first orange the orange weights.
                    if (ShapeChipConfigCategory.CheckFullShape(idNum.Item2, equipQuality))
                    {
                        if (equipQuality == Quality.Purple)
                        {
                            purple++;
                            minCount = 0;
                            if (purple >= 2)
                            {
                                ClearShapeDrawWeightByQuality(posItems, equipQuality);
                            }
                        }
                        else if (equipQuality == Quality.Orange)
                        {
                            orange++;
                            minCount = 0;
                            if (orange >= 1)
                            {
                                ClearShapeDrawWeightByQuality(posItems, equipQuality);
                            }

                            // The role's first full orange ever is replaced by a piece from
                            // ShapeMinDrawItems2, with the compose count of chip config 3, and a
                            // record stops this from repeating.
                            if (!self.HasRecord(RA.ShapeDrawHasOrange))
                            {
                                var ids = CommonConfig.ShapeMinDrawItems2[RandomX.I.Next(CommonConfig.ShapeMinDrawItems2.Length)];

                                idNum.Item2 = ShapeChipConfigCategory.Instance.Get(3).GetComposeNum();
                                idNum.Item1 = ItemHelper.GetPieceId(ids);

                                self.SetRecord(RA.ShapeDrawHasOrange, true);
                            }
                        }
                    }
                    // Grants the rolled piece, or the replacement set just above.
                    GiveShapeDrawBonus(self, idNum.Item1, idNum.Item2, dDatas, logFrom);
                }
                if (!got)
                {
                    // Without a high reward, the last draw comes from box 2501 unless the min2
                    // guarantee grants instead. dDatas is then shuffled so that piece's position
                    // isn't fixed.
                    if (!TryBonusMin2Shape(self, ++minCount2, dDatas, logFrom))
                    {
                        var config2 = BoxConfigCategory.Instance.GetConfig(2501);
                        var idNum = GetShapeDrawConfig(config2);
                        GiveShapeDrawBonus(self, idNum.Item1, idNum.Item2, dDatas, logFrom);
                        RandomX.I.Disorder(dDatas);
                    }
                }
            }
            else if (isTutorial)
            {
                // A single tutorial draw always grants item 1351 once and bumps
                // DrawUnitRespectiveSsr.
                GiveShapeDrawBonus(self, 1351, 1, dDatas, logFrom);
                self.AddRecord(RA.DrawUnitRespectiveSsr);
            }
            else if (TryBonusMinShape(self, ++minCount, dDatas, logFrom) || TryBonusMin2Shape(self, ++minCount2, dDatas, logFrom))
            {
                // || short-circuits, so when the min guarantee grants, minCount2 isn't
                // incremented. minCount resets when either guarantee grants.
                minCount = 0;
            }
            else
            {
                (int, int) idNum = GetShapeDrawConfig(config);
                // Plain single draw from the main box.
                GiveShapeDrawBonus(self, idNum.Item1, idNum.Item2, dDatas, logFrom);
            }
            self.DrawInfo.ShapeScore += times;
            // Advanced by times on every path, separate from the local minCount2.
            self.AddRecord(RA.ShapeDrawMinCount, times);
            // Saves the counter as the loop and the guarantees left it.
            self.SetRecord(Env.Record.ShapeDrawTwoMinCount, minCount);
            DA.LogShapeDraw(self.Player, times, isDiamond, needSkipQuickChouka);
            return dDatas;
        }
    }
}
