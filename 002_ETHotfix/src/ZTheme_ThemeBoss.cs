/*
 * Runs a shared world boss whose damage pool lives on the zone server and is pushed to game
 * servers. A main ChainTimer moves through boss rounds. Entering a battle state restarts the round
 * with a fresh damage target based on the main server's open day. A fill timer anchored at the
 * round's rank-start state raises damage to configured percentages at each step. Game servers
 * report damage through AddDamage, each change is broadcast as exported module data, and a game
 * server coming up either receives the current data or, if it is the main server, triggers the
 * first start.
 */
namespace ETHotfix
{
    using ETModel;

    /// <summary>
    /// 战区主题活动：世界BOSS
    /// </summary>
    public class ZTheme_ThemeBoss : AZoneThemeModuleHandler<ThemeBossModule>
    {
        /// <summary>
        /// Stage reads this timer's state, so StartTimer must run before Stage or Start are used.
        /// </summary>
        public ChainTimer Timer; //!< 活动主计时器
        public ChainTimer FillTimer; //!< 主题计时器

        /// <summary>
        /// 当前轮数
        /// </summary>
        public int Stage => ThemeBossTimerState.GetStage(Timer.State);

        /// <summary>
        /// 模块名称
        /// </summary>
        protected override string ModuleName => "ThemeBoss";

        /// <summary>
        /// 初始化
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();
            // Registered here and removed in OnDispose, so each game server that becomes ready is
            // handled by OnGameReady.
            Game.EventSystem.Register<int>(EventIdType.GameReady, OnGameReady);
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        protected override void OnDispose()
        {
            base.OnDispose();

            Timer?.Dispose();
            Timer = null;

            FillTimer?.Dispose();
            FillTimer = null;

            Game.EventSystem.UnRegister(EventIdType.GameReady, OnGameReady);
        }

        /// <summary>
        /// 调度/启动活动时
        /// </summary>
        protected override void OnScheduled(bool runInitEvent)
        {
            // Scheduling and module start both rebuild the timers, disposing the previous ones
            // each time.
            StartTimer();
        }

        /// <summary>
        /// 可用时，启动计时器
        /// </summary>
        protected override void OnStartModule()
        {
            StartTimer();
            // StartTimer comes first because StartModuleAsync reads Stage from Timer.
            StartModuleAsync().Coroutine();
        }

        /// <summary>
        /// 主触发器回调
        /// </summary>
        /// <param name="timer"></param>
        private void OnTimer(ChainTimer timer)
        {
            // Only battle-state transitions act: the fill timer is rebuilt for the new round, and
            // the module restarts with reset, which zeroes damage.
            if (ThemeBossTimerState.IsBattleState(timer.State)) // 进入战斗状态时
            {
                SetupFillTimer();
                UpdateModule();
            }
        }

        /// <summary>
        /// 启动计时器
        /// * 主体计时器
        /// * 补充计时器
        /// </summary>
        protected void StartTimer()
        {
            Timer?.Dispose();
            Timer = ThemeBossTimerConfig.CreateTimer(Config, StartTime);
            Timer.SetHandler(OnTimer).Start();

            SetupFillTimer();
        }

        /// <summary>
        /// 启动补充计时器
        /// </summary>
        protected void SetupFillTimer()
        {
            FillTimer?.Dispose();
            FillTimer = null;
            // Outside the opening window no fill timer exists, and SetFillDamage then does
            // nothing.
            if (IsOpening())
            {
                int otherState = ThemeBossTimerState.GetRankStartState(Timer.State);
                // The fill schedule is anchored at the start time of the rank-start state derived
                // from the main timer's current state.
                FillTimer = ThemeBossTimerConfig.CreateFillTimer(Timer.GetStateTime(otherState));
                FillTimer.SetHandler(OnFillTimer).Start();
            }
        }

        /// <summary>
        /// 战区启动模块
        /// </summary>
        /// <returns></returns>
        private async ETVoid StartModuleAsync()
        {
            ThemeBossData data = Module.GetWorking(ID);
            if (null != data)
            {
                // An inactive module means this zone has not started the boss, so the main
                // server's open day becomes the server time. If that time is 0 or less, the start
                // waits for OnGameReady.
                if (!data.IsActive)
                {
                    // 当前服还没有启动实体模块：加载战区的主服
                    long openTime = await Api.Zone.GetMainDistOpenTimeAsync();
                    if (openTime > 0)
                    {
                        Start(Stage, DateMgr.Game.GetDayStartTime(openTime)); // 启动主题模块
                    }
                }
                else
                {
                    // When already active, passing 0 keeps the stored server time, so Start
                    // returns early unless the stage changed. The fill is then reapplied without a
                    // broadcast.
                    Start(Stage, 0);
                    SetFillDamage(data);
                }
            }
        }

        /// <summary>
        /// 更新模块
        /// </summary>
        private void UpdateModule()
        {
            if (IsWorking)
            {
                Start(Stage, 0, true);
            }
        }

        /// <summary>
        /// 启动模块
        /// </summary>
        /// <param name="stage"></param>
        /// <param name="serverTime"></param>
        /// <param name="reset"></param>
        public void Start(int stage, long serverTime, bool reset = false)
        {
            var data = Module.GetWorking(ID);
            if (null == data)
            {
                return;
            }

            // A value of 0 or less keeps the stored server time.
            if (serverTime <= 0)
            {
                serverTime = data.ServerTime;
            }

            // Without reset, an unchanged server time and stage is a no-op, so repeated starts do
            // not wipe damage.
            if (!reset && serverTime == data.ServerTime && stage == data.Stage)
            {
                return;
            }

            data.ServerTime = serverTime;
            data.Stage = stage;
            data.Damage = 0;

            int openDay = ThemeBossTimerConfig.GetServerDay(Timer, stage, serverTime);
            ThemeBossTargetConfig targetConfig = ThemeBossTargetConfigCategory.Instance.GetConfig(ID, openDay);
            if (null == targetConfig)
            {
                Log.Error($"主题活动({Name}/{ID}) 在{nameof(ThemeBossTargetConfig)}中找不到开服天数为{openDay}的对应伤害配置");
            }

            // A missing config falls back to 100 before scaling; a config damage of 500 becomes
            // 500,000,000.
            long target = targetConfig?.Damage ?? 100;
            target = target * MathUtil.Pow(6); // * 10^6

            data.TargetDamage = target;
            // The fill for the current step is applied before the broadcast, so a round restarted
            // late begins at the fill already due.
            SetFillDamage(data);
            SyncRemote(data);

            Log.EventYellow($"主题活动({Name}/{ID}) 根据首服开服时间[{GetTimeDesc(serverTime)}-{openDay}] 初始化第{stage}轮BOSS的伤害为{target:N}");
        }

        /// <summary>
        /// 同步数据到子服
        /// </summary>
        /// <param name="dist"></param>
        public void SyncRemote(int dist)
        {
            var data = Module.GetWorking(ID);
            if (null != data)
            {
                SyncRemote(data, dist);
            }
        }

        /// <summary>
        /// 同步数据到子服
        /// </summary>
        /// <param name="data"></param>
        /// <param name="dist"></param>
        private void SyncRemote(ThemeBossData data, int dist = 0)
        {
            DData d = ThemeModuleSystem.ExportData(data);
            // A dist of 0 (the default) broadcasts to every game server; a positive dist targets
            // that one server.
            if (dist > 0)
            {
                Api.Zone.PostDist(dist, IMSGID.CMD_Z2G_THEME_BOSS_START, d);
            }
            else
            {
                Api.Zone.PostDists(IMSGID.CMD_Z2G_THEME_BOSS_START, d);
            }
        }

        /// <summary>
        /// 增加BOSS伤害
        /// </summary>
        /// <param name="stage"></param>
        /// <param name="damage"></param>
        /// <returns></returns>
        public DData AddDamage(int stage, long damage)
        {
            if (IsWorking)
            {
                ThemeBossData data = Module.GetWorking(ID);
                if (null != data && data.IsActive)
                {
                    // A report for another round is rejected, so damage from a finished round does
                    // not carry into the next.
                    if (data.Stage != stage)
                    {
                        return ResponseUtil.CommonError(nameof(AppErrors.Data_Expired));
                    }

                    // Damage is clamped at the target and broadcast only when it changed. The
                    // current data is returned either way so the caller can resync.
                    if (data.Damage < data.TargetDamage)
                    {
                        data.Damage += damage;
                        if (data.Damage > data.TargetDamage)
                            data.Damage = data.TargetDamage;

                        SyncRemote(data);
                    }

                    return ThemeModuleSystem.ExportData(data);
                }
            }

            return ResponseUtil.CommonError(nameof(AppErrors.Activity_Expired));
        }

        /// <summary>
        /// 游戏服启动回调
        /// </summary>
        /// <param name="dist"></param>
        private void OnGameReady(int dist)
        {
            if (IsWorking)
            {
                ThemeBossData data = Module.GetWorking(ID);
                if (null != data)
                {
                    if (data.IsActive)
                    {
                        // An active boss is resent only to the server that came up. An inactive
                        // one is started when the main server becomes ready.
                        SyncRemote(data, dist);
                    }
                    else if (App.Config.CrossServer.IsMainDist(dist))
                    {
                        // 开服启动的活动在战区服开始
                        StartModuleAsync().Coroutine();
                    }
                }
            }
        }

        #region 战力排行榜计时器

        /// <summary>
        /// 补充计时器
        /// </summary>
        /// <param name="timer"></param>
        private void OnFillTimer(ChainTimer timer)
        {
            // A step of 0 means no fill step is due.
            int step = ThemeBossTimerState.GetFillStep(timer.State);
            if (step > 0 && IsWorking)
            {
                DoFillDamage(step);
            }
        }

        /// <summary>
        /// 进行伤害补充
        /// </summary>
        /// <param name="step"></param>
        private void DoFillDamage(int step)
        {
            ThemeBossData data = Module.GetWorking(ID);
            // step is 1-based, so step 1 reads the first entry of ThemeBossFills; a step past the
            // table is ignored.
            if (null != data && data.IsActive && step <= CommonConfig.ThemeBossFills.Length)
            {
                int percentage = CommonConfig.ThemeBossFills[step - 1];

                // Integer division runs first: a target of 100,000,000 at 40% gives 1,000,000 × 40
                // = 40,000,000. Damage already above that is left as is, so fills only raise it.
                long percentDamage = data.TargetDamage / 100 * percentage;
                long oldDamage = data.Damage;
                if (oldDamage < percentDamage)
                {
                    data.Damage = percentDamage;
                    SyncRemote(data);
                }

                Log.EventYellow($"主题活动({Name}/{ID}) 第{Stage}轮BOSS第{step}阶段 当前伤害为{oldDamage:N}，检测补充伤害({percentDamage:N}|{percentage}%)");
            }
        }

        /// <summary>
        /// 更新伤害，补充伤害
        /// </summary>
        private void SetFillDamage(ThemeBossData data)
        {
            // Applies the same rule as DoFillDamage for the step currently reached, but without
            // broadcasting; callers sync afterwards where needed.
            if (null == FillTimer)
                return;

            int fill = ThemeBossTimerState.GetFillStep(FillTimer.State);
            if (fill > 0)
            {
                int percentage = CommonConfig.ThemeBossFills[fill - 1];

                long percentDamage = data.TargetDamage / 100 * percentage;
                if (data.Damage < percentDamage)
                {
                    data.Damage = percentDamage;
                }
            }
        }

        #endregion
    }
}
