/*
 * Runs a rally rush theme on a chained timer that settles guessing rounds. At each settling node,
 * it scores every role's stored picks against a ranking drawn from a seeded random, credits each
 * score through the shared RallyRush module, and inserts the totals into the rank. Module start
 * and timer creation happen in OnStart, or in OnScheduled while the theme is open; OnStop and
 * closed schedules clear and stop the module. The timer's state is written back into the working
 * data, and a rebuilt timer starts from the stored time and state. Charge events add senior bet
 * coins, which are refunded by mail on expiry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ETModel;

namespace ETHotfix
{
    [Theme(EThemeType.Theme_RallyRush)]
    public class Theme_RallyRush : Theme_RankHomoTask
    {
        /// <summary>
        /// Shared RallyRush module fetched in OnInitialized; every other method relies on it being
        /// set.
        /// </summary>
        protected RallyRushModule m_Module;
        public ChainTimer Timer;

        public override void Reset()
        {
            base.Reset();
            m_Module.Clear(this);
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();
            m_Module = ThemeComponentSystem.GetModule<RallyRushModule>(
                SingleComponent<ThemeComponent>.Instance, "RallyRush");
            Game.EventSystem.Register<Role, int>(EventIdLite.Role_RecordCharged, RoleRecordCharged);
        }
        protected override void DoExpireTaskBonus(Role role, Theme theme, bool expired = true)
        {
            base.DoExpireTaskBonus(role, theme, expired);
            // Every unspent senior bet coin is refunded as 50 ScoreMedal, so 4 coins mail 200.
            var buyTickets = (theme as RallyRush).SeniorBetCoin;
            if (buyTickets > 0)
            {
                BonusInfos bonusInfos = BonusInfos.Create();
                bonusInfos.AddAsItem(BonusInfo.Build(EShopingType.ScoreMedal, buyTickets * 50));
                MailComponentSystem.Post(
                    Mail.Personal.Create(ActivitiesConfig.GetMailExpiredTitle(theme.GetConfig().Name), ActivitiesConfig.GetMailExpiredContent(theme.GetConfig().Name)).SetAttach(bonusInfos.ToArray(), "活动过期"),
                    role.Guid);
            }
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            Game.EventSystem.UnRegister(EventIdLite.Role_RecordCharged, (Action<Role, int>)RoleRecordCharged);
            Timer?.Dispose();
            Timer = null;
        }

        protected override void OnScheduled(bool runInitEvent)
        {
            base.OnScheduled(runInitEvent);
            ScheduleModule();
        }

        /// <summary>
        /// The module starts before base.OnStart, and the timer is created last, once the module
        /// has working data.
        /// </summary>
        protected override void OnStart(TimeScheduler scheduler)
        {
            m_Module.Start(this);
            base.OnStart(scheduler);
            CreateTimer();
        }

        /// <summary>
        /// The module is cleared before it is stopped.
        /// </summary>
        protected override void OnStop(TimeScheduler scheduler)
        {
            m_Module.Clear(this);
            m_Module.Stop(this);
            base.OnStop(scheduler);
        }

        /// <summary>
        /// Left empty, so base step handling does not run for this theme.
        /// </summary>
        protected override void OnStep(TimeScheduler scheduler) {}


        private void ScheduleModule()
        {
            if (IsOpening())
            {
                m_Module.Start(this);
                CreateTimer();
            }
            else
            {
                m_Module.Clear(this);
                m_Module.Stop(this);
            }
        }

        private void CreateTimer()
        {
            // The old timer is disposed first so that two timers never fire OnTimer for the same
            // data.
            Timer?.Dispose();

            RallyRushData data = m_Module.GetWorking(ID);
            if (data != null)
            {
                // A timer is created only when the module has working data for this theme; it
                // starts from the stored Time and State.
                Timer = RallyRushConfig.CreateTimer(StartTime, Config.Duration);
                Timer.SetHandler(OnTimer).Start(data.Time, data.State);
            }
        }

        private void OnTimer(ChainTimer timer)
        {
            RallyRushData data = m_Module.GetWorking(ID);
            if (data == null)
            {
                return;
            }
            // 状态变化
            switch (timer.State)
            {
                // State 1 begins a new cycle: stored picks are cleared and the timer start time is
                // recorded.
                case 1:
                    {
                        data.Clear();
                        data.Time = timer.StartTime;
                        break;
                    }
                case 0:
                case 100:
                case 210:
                case 320:
                    {
                        break;
                    }
                // Every other state settles a round.
                default:
                    {
                        BalanceVote(data, timer);
                        break;
                    }
            }

            // The state is saved after every node, including the states that do nothing, so
            // CreateTimer can start from it later.
            data.State = timer.State;
        }

        private void BalanceVote(RallyRushData data, ChainTimer timer)
        {
            // The seed comes from the node time, so the same node always gives the same rankings.
            long balanceTime = timer.GetNodeTime();
            int round = RallyRushState.GetRound(timer.State);

            Log.Event($"[{nameof(RallyRush)}({Name}/{ID}-{Scheduler.StartTimeDesc})] {timer.GetNodeTimeDesc()}结算第{round}轮竞猜");

            using (RandomX random = RandomX.Get(RallyRushConfig.GenerateSeed(balanceTime)))
            {
                int[] rankings = RallyRushConfig.GetRankings(random);
                int[] scores = CommonConfig.RallyRushScores;

                List<int> sms = new List<int>();
                List<int> scs = new List<int>();
                List<string> rcs = new List<string>();

                foreach (var kv in data.GetReadOnlyData())
                {
                    // Reserved keys hold the data's own fields, not role entries.
                    if (RallyRushData.ReservedKeys.Contains(kv.Key))
                    {
                        continue;
                    }
                    // Each role entry is an int array: value[0] holds the running score, value[1]
                    // is reported alongside it to the rank, and picks are read through
                    // FragmentArray32 starting at index 2.
                    int[] value = kv.Value as int[];
                    if (value != null)
                    {
                        FragmentArray32 fragments = new FragmentArray32(value, 2, 4);
                        int result = fragments.Get(round);
                        // A pick of 0 means no guess this round. A pick p maps to
                        // scores[rankings[p - 1]]; for example, pick 2 with rankings[1] = 0 awards
                        // scores[0].
                        if (result > 0)
                        {
                            int score = scores[rankings[result - 1]];
                            value[0] += score;

                            scs.Add(value[0]);
                            rcs.Add(kv.Key);
                            sms.Add(value[1]);

                            // If the action cannot be sent to the role, the same settlement is
                            // pushed as a PushRallyRush message carrying id, time and score.
                            if (!SingleComponent<PlayerComponent>.Instance.SendAction(kv.Key,
                                r => { ThemeModuleSystem.Balance(m_Module, r, ID, StartTime, score); }, nameof(PushRallyRush)))
                            {
                                DData template = new DData("id", ID, "time", StartTime, "score", score);
                                SingleComponent<PlayerComponent>.Instance.Push(kv.Key, nameof(PushRallyRush), template);
                            }
                        }
                    }
                }

                // Scores go to the rank in one batch, in matching order across the three lists.
                if (rcs.Count > 0)
                {
                    Api.Rank.TryInsert(RankType, ID, rcs, scs, sms, RankDate);
                }
            }

            // New seeds are generated after settling, for the timer's next round.
            data.Seeds = RallyRushConfig.GenerateSeeds(timer);
        }

        private void RoleRecordCharged(Role role, int amount)
        {
            var theme = role.GetTheme<RallyRush>(ID);
            // Adds 2 senior bet coins whenever the charged amount equals role.Daily.Charge.
            if (theme != null && role.Daily.Charge == amount)
            {
                theme.SeniorBetCoin += 2;
            }
        }
    }
}
