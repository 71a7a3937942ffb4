/*
 * Drives a world boss ranking whose stage is read from a ChainTimer. Each tick sets the rank date
 * and balances in balance states. OnStep clears per-layer damage when the stage moves, and
 * DoRankBonus works out the stage a past rank date fell in and mails rewards keyed by that stage.
 * The relay battle handler reuses all of it unchanged.
 */
using ETModel;
using System;
using System.Collections.Generic;

namespace ETHotfix
{
    /// <summary>
    /// ===世界BOSS- 崛起之战===
    /// </summary>
    [ThemeHandler(CType = (int)ThemeSubType.BossRiseBattle)]
    public class Theme_BossRiseBattle : Theme_RankStepTask
    {
        /// <summary>
        /// Created in StartTimer and released in OnDispose. Stage and CheckRule dereference it, so
        /// they need the timer to have started.
        /// </summary>
        public ChainTimer Timer;

        /// <summary>
        /// 当前阶段，由计时器状态推算
        /// </summary>
        public override int Stage => BossRiseBattleState.GetStage(Timer.State);

        /// <summary>
        /// 活动开启
        /// </summary>
        public override bool CheckRule()
        {
            // The rule holds only during battle states.
            return BossRiseBattleState.IsBattle(Timer.State);
        }

        protected override void OnStep(Role role, Theme theme)
        {
            // The base step handling runs first.
            base.OnStep(role, theme);

            //层级变动时，清理造成过的伤害
            int tempStep = Stage - 1;
            // ShareProgValue stores the last layer seen as Stage - 1. Moving from stage 2 to 3
            // sets it to 2 and resets ProgValue2 and ProgValue3 to 0.
            if (theme.ShareProgValue != tempStep)
            {
                theme.ShareProgValue = tempStep;
                theme.ProgValue2 = 0;
                theme.ProgValue3 = 0;
            }
        }

        protected override void StartTimer()
        {
            // Any earlier timer is disposed, so a restart leaves a single handler.
            Timer?.Dispose();
            Timer = BossRiseBattleTimerConfig.CreateTimer(Config, StartTime);
            Timer.SetHandler(OnTimer).Start();
            SetupRankDate(Timer);
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            Timer?.Dispose();
            Timer = null;
        }

        protected void SetupRankDate(ChainTimer timer)
        {
            // The rank date becomes the start time of the state that opens the current rank
            // period.
            m_RankDate = timer.GetStateTime(BossRiseBattleState.GetRankStartState(timer.State));
        }

        private void OnTimer(ChainTimer timer)
        {
            SetupRankDate(timer);
            if (BossRiseBattleState.IsBalance(timer.State))
            {
                Balance(RankDate);
            }
        }

        /// <summary>
        /// 特殊奖励发放
        /// </summary>
        public override void DoRankBonus(IEnumerable<RankRecord> datas, long time, long rankDate = 0L)
        {
            //根据排名时间推算当时BOSS层级状态
            int timeState = Timer.GetTimeState(rankDate);
            // A rank date outside the timer's states gives a negative state. The error is logged
            // and no mail goes out.
            if (timeState < 0)
            {
                Log.Error($"主题活动({Name}/{ID})结算排行时间异常{DateMgr.Game.GetTimeDesc(rankDate, "yyyyMMddHHmmss")}");
                return;
            }

            // Uses the stage at rank time, not the current one, so a late settlement still pays
            // the right layer.
            int curStep = BossRiseBattleState.GetStage(timeState);

            //按排名发放奖励邮件
            var ranks = Config.GetCategory2<RankBonusConfigCategory>();
            foreach (var record in datas)
            {
                // Bonus rows are looked up by stage and rank rather than by activity id.
                var rankBonus = ranks.GetRankBonus(curStep, record.Rank);
                if (rankBonus == null)
                {
                    return;
                }

                Mail.Personal
                    .Create(GetRankMailTitle(), GetRankMailContent(record, curStep), null)
                    .SetAttach(rankBonus.GetBonusList(), Name)
                    .SetSendTime(time)
                    .Post(record.Guid);
            }
        }

        protected string GetRankMailContent(RankRecord record, int stage)
        {
            // 优先使用主题参数中的Desc，如果没有则使用Name
            string desc = Config.GetDesc();
            // An empty Desc falls back to Name.
            if (string.IsNullOrEmpty(desc))
            {
                desc = Name;
            }
            // The title key joins the id and the stage; activity 7 at stage 2 gives
            // BossRiseTitle_7_2.
            return Mail.Localize("Mail_BossRiseRank", desc, $"BossRiseTitle_{ID}_{stage}", record.Rank);
        }
    }


    /// <summary>
    /// ===世界BOSS- 逆流之痕===
    /// </summary>
    [ThemeHandler(CType = (int)ThemeSubType.BossRelayBattle)]
    public class Theme_BossRelayBattle : Theme_BossRiseBattle
    {
    }
}
