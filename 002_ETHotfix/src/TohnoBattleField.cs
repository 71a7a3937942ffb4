/*
 * Runs a Tohno stage battle and grades the result into up to three stars. OnConfig receives the
 * team type, level config id and sub id. OnEnterBattle resets the counters and reads the player
 * team's race and job counts. OverBattle runs DoOverBattle before the base end logic. DoOverBattle
 * first recomputes hero deaths and the average remaining HP. On a win it sets StarBit bit 0 for
 * the clear, and bits 1 and 2 when the config's second and third star conditions pass CheckStar; a
 * loss leaves StarBit at zero.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public class TohnoBattleField : NormalBattleField
    {
        public override BattleType BattleType => BattleType.Tohno;
        public override TeamType TeamType => (TeamType) m_TeamType;

        /// <summary>
        /// Filled from OnConfig args[1]; DoOverBattle here uses it as the key into
        /// TohnoLevelConfigCategory.
        /// </summary>
        public int ConfigId;
        /// <summary>
        /// Filled from OnConfig args[2]; the tower subclass uses it instead of ConfigId to look up
        /// its star config.
        /// </summary>
        public int SubId;

        /// <summary>
        /// Result flags written by DoOverBattle: bit 0 for a clear, bits 1 and 2 for the second and
        /// third star conditions; reset to 0 on entry and on a loss.
        /// </summary>
        public int StarBit;

        protected int m_TeamType;
        /// <summary>
        /// Counts player heroes that are both IsDie and IsGuard; recomputed from scratch by
        /// RefreshHeroHpAverage, so it is only meaningful after that call.
        /// </summary>
        protected int m_DieHeroNum;
        /// <summary>
        /// Average hero HP as a 0–100 percentage; the 100 set on entry is overwritten by
        /// RefreshHeroHpAverage before any star check reads it.
        /// </summary>
        protected float m_HeroHpAverage;
        protected int m_MaxRace;
        protected Dictionary<int,int> m_RaceDict;
        protected Dictionary<int,int> m_JobDict;

        /// <summary>
        /// Yields false whenever BattleInfo or its Player is null; otherwise it is the result of
        /// Player.IsUnlock(111).
        /// </summary>
        public override bool BeforeBattleResult => BattleInfo?.Player?.IsUnlock(111) ?? false;
        protected override void OnAwake()
        {
            base.OnAwake();
        }

        protected override void OnEnterBattle()
        {
            base.OnEnterBattle();
            // Assigned after base.OnEnterBattle, so this value is the one left in place for this
            // battle type.
            BattleTime = 180;
            
            m_DieHeroNum = 0;
            m_HeroHpAverage = 100;
            StarBit = 0;
            
            // 1.直接拿到当前buff转好的子类数据, 这样就能做到实时查看了
            m_MaxRace = PlayerTeam.GetMaxRaceNum();
            // Race and job counts are read once here at entry; CheckStar compares against these
            // stored values, not against the team at battle end.
            m_RaceDict = PlayerTeam.CopyRaceNum();
            m_JobDict = PlayerTeam.CopyJobNum();
        }

        /// <summary>
        /// Only chapter and level are read from the data; the base FillData is not called here.
        /// </summary>
        public override void FillData(DData data)
        {
            BattleInfo.Chapter = data.QueryInt("cpt");
            BattleInfo.Level = data.QueryInt("lv");
        }

        protected override void OnConfig(object args)
        {
            if (args != null)
            {
                // The args must be an int array of at least three entries in the order team type,
                // config id, sub id; null args leave all three fields unchanged.
                var data = (int[]) args;
                m_TeamType = data[0];
                ConfigId = data[1];
                SubId = data[2];
            }
        }

        /// <summary>
        /// Evaluates one star condition of the given type against its config values and logs the
        /// measured value first. logShow is passed as the inverse of GlobalConstant.PrintBattleLog.
        /// Types 5 to 9 fail as soon as the elapsed time, from Frame2Time(FrameCount), exceeds
        /// value[0]; types 104 to 110 apply the same checks with no time limit, so their value
        /// indices shift down by one. Any unlisted type yields false. Example: type 6 with {60, 3}
        /// fails at 75 seconds, and at 50 seconds it needs m_MaxRace of at least 3.
        /// </summary>
        protected bool CheckStar(int type,int[] value)
        {
            switch (type)
            {
                case 2://死亡数 <= value[0]
                    BattleInfo.AddLog($"真实数据:死亡数：{m_DieHeroNum}",
                        logShow: GlobalConstant.PrintBattleLog == false);
                    return m_DieHeroNum <= value[0];
                case 3://死亡数 = 0
                    BattleInfo.AddLog($"真实数据:死亡数：{m_DieHeroNum}",
                        logShow: GlobalConstant.PrintBattleLog == false);
                    return m_DieHeroNum == 0;
                case 4://死亡数 = 0 + 血量 > value[0]
                    BattleInfo.AddLog($"真实数据:死亡数：{m_DieHeroNum}",
                        logShow: GlobalConstant.PrintBattleLog == false);
                    BattleInfo.AddLog($"真实数据:剩余血量平均值：{m_HeroHpAverage}",
                        logShow: GlobalConstant.PrintBattleLog == false);
                    // Any hero death fails this type outright, whatever the HP average is.
                    if (m_DieHeroNum > 0)
                    {
                        return false;
                    }
                    return m_HeroHpAverage > value[0];
                case 104://剩余血量 > value[0]
                    BattleInfo.AddLog($"真实数据:剩余血量平均值：{m_HeroHpAverage}",
                        logShow: GlobalConstant.PrintBattleLog == false);
                    return m_HeroHpAverage > value[0];
                case 5://战斗时间 <= value[0]
                    BattleInfo.AddLog($"真实数据:使用时间：{BattleHelper.Frame2Time(FrameTimer.FrameCount)}",
                        logShow: GlobalConstant.PrintBattleLog == false);
                    return BattleHelper.Frame2Time(FrameTimer.FrameCount) <= value[0];
                case 6://战斗时间 <= value[0] 最大同势力数量 >= value[1]
                    BattleInfo.AddLog($"真实数据:使用时间：{BattleHelper.Frame2Time(FrameTimer.FrameCount)}",
                        logShow: GlobalConstant.PrintBattleLog == false);
                    BattleInfo.AddLog($"真实数据:最大同势力数量：{m_MaxRace}",
                        logShow: GlobalConstant.PrintBattleLog == false);
                    if (BattleHelper.Frame2Time(FrameTimer.FrameCount) > value[0])
                    {
                        return false;
                    }

                    return m_MaxRace >= value[1];
                case 7://战斗时间 <= value[0] 职业数量 value[1] == 0
                    BattleInfo.AddLog($"真实数据:使用时间：{BattleHelper.Frame2Time(FrameTimer.FrameCount)}",
                        logShow: GlobalConstant.PrintBattleLog == false);
                    BattleInfo.AddLog($"真实数据:不允许上阵的职业上了：{m_JobDict.GetValue(value[1])}",
                        logShow: GlobalConstant.PrintBattleLog == false);
                    if (BattleHelper.Frame2Time(FrameTimer.FrameCount) > value[0])
                    {
                        return false;
                    }

                    // Passes only when none of job value[1] were fielded, within the time limit.
                    return m_JobDict.GetValue(value[1]) == 0;
                case 8://战斗时间 <= value[0] 种族数量 value[2] >= value[1]
                    BattleInfo.AddLog($"真实数据:使用时间：{BattleHelper.Frame2Time(FrameTimer.FrameCount)}",
                        logShow: GlobalConstant.PrintBattleLog == false);
                    BattleInfo.AddLog($"真实数据:必须上阵的职业数量：{m_RaceDict.GetValue(value[2])}",
                        logShow: GlobalConstant.PrintBattleLog == false);
                    if (BattleHelper.Frame2Time(FrameTimer.FrameCount) > value[0])
                    {
                        return false;
                    }

                    // In this type value[2] is the race id and value[1] is the minimum count.
                    return m_RaceDict.GetValue(value[2]) >= value[1];
                case 9://战斗时间 <= value[0] 种族(1和5) >= value[1]
                    BattleInfo.AddLog($"真实数据:使用时间：{BattleHelper.Frame2Time(FrameTimer.FrameCount)}",
                        logShow: GlobalConstant.PrintBattleLog == false);
                    BattleInfo.AddLog($"真实数据:必须上阵的光暗数量：{(m_RaceDict.GetValue(1) + m_RaceDict.GetValue(5))}",
                        logShow: GlobalConstant.PrintBattleLog == false);
                    if (BattleHelper.Frame2Time(FrameTimer.FrameCount) > value[0])
                    {
                        return false;
                    }

                    // Races 1 and 5 are summed and must together reach value[1].
                    return m_RaceDict.GetValue(1) + m_RaceDict.GetValue(5) >= value[1];
                case 106: //最大同势力数量  >= value[0]
                    BattleInfo.AddLog($"真实数据:最大同势力数量：{m_MaxRace}",
                        logShow: GlobalConstant.PrintBattleLog == false);
                    return m_MaxRace >= value[0];
                case 107: //职业数量 value[0] == 0
                    BattleInfo.AddLog($"真实数据:不允许上阵的职业上了：{m_JobDict.GetValue(value[0])}",
                        logShow: GlobalConstant.PrintBattleLog == false);
                    return m_JobDict.GetValue(value[0]) == 0;
                case 108: //种族数量 value[1] >= value[0]
                    BattleInfo.AddLog($"真实数据:必须上阵的种族数量：{m_RaceDict.GetValue(value[1])}",
                        logShow: GlobalConstant.PrintBattleLog == false);
                    return m_RaceDict.GetValue(value[1]) >= value[0];
                case 109: //种族(1和5) >= value[0]
                    BattleInfo.AddLog($"真实数据:必须上阵的光暗数量：{(m_RaceDict.GetValue(1) + m_RaceDict.GetValue(5))}",
                        logShow: GlobalConstant.PrintBattleLog == false);
                    return m_RaceDict.GetValue(1) + m_RaceDict.GetValue(5) >= value[0];
                // The required job count must reach value[0], with value[1] as the job id; there
                // is no time check.
                case 110:
                    BattleInfo.AddLog($"真实数据:必须上阵的职业数量：{m_JobDict.GetValue(value[1])}",
                        logShow: GlobalConstant.PrintBattleLog == false);
                    return m_JobDict.GetValue(value[1]) >= value[0];
                default:
                    return false;
            }
        }

        /// <summary>
        /// Recomputes m_DieHeroNum and m_HeroHpAverage from the units listed by DamageCount,
        /// counting heroes only and skipping reinforcements. Example: heroes at 0.5, 1.0 and 0 HP
        /// give total 150 over count 3, so the average is 50.
        /// </summary>
        protected void RefreshHeroHpAverage()
        {
            m_DieHeroNum = 0;
            // With DamageCount null the list is null, and the method falls through to an average
            // of 0.
            var unitIds = DamageCount?.GetUnitList(false);
            int total = 0;
            int count = 0;
            if (unitIds != null && unitIds.Count > 0)
            {
                for (int i = 0; i < unitIds.Count; i++)
                {
                    var sub = GetUnit(unitIds[i]);
                    if (sub?.UnitData != null && sub.UnitData.IsHero && !sub.UnitData.IsReinforcements)
                    {
                        // HP is scaled to a whole percentage before summing, so 0.456 adds 45
                        // through int_value.
                        total += (sub.HpPercent * 100).int_value;
                        count++;

                        if (sub.IsDie && sub.IsGuard)
                        {
                            m_DieHeroNum++;
                        }
                    }
                }
            }

            // An all-dead team or no counted heroes gives an average of 0, which also avoids a
            // division by zero.
            if (total == 0 || count == 0)
            {
                m_HeroHpAverage = 0;
                return;
            }
            // The cast to float keeps the fraction, so totals of 150 over 4 give 37.5, not 37.
            m_HeroHpAverage =  (float) total/count;
        }
        
        /// <summary>
        /// Stars are decided before base.OverBattle runs, so StarBit is already final when the base
        /// end logic executes.
        /// </summary>
        public override void OverBattle()
        {
            DoOverBattle();
            base.OverBattle();
        }

        /// <summary>
        /// Refreshes the death and HP figures first, because the star checks for types 2, 3, 4 and
        /// 104 read them. A missing level config on a win leaves StarBit at whatever it held, which
        /// is 0 from entry.
        /// </summary>
        protected virtual void DoOverBattle()
        {
            RefreshHeroHpAverage();
            if (IsWin)
            {
                var config = TohnoLevelConfigCategory.Instance.Get(ConfigId);
                if (config != null)
                {
                    // 通关
                    BitsHelper.SetBit(ref StarBit, 0);
                    // The second and third stars are checked independently, so a result can carry
                    // bit 2 without bit 1.
                    if (CheckStar(config.StarType2, config.StarValue2))
                    {
                        BitsHelper.SetBit(ref StarBit, 1);
                    }
                    if (CheckStar(config.StarType3, config.StarValue3))
                    {
                        BitsHelper.SetBit(ref StarBit, 2);
                    }
                }
            }
            else
            {
                StarBit = 0;
            }
        }
    }
}
