using System;
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// 竞技场: the dist's ladder, its balance times, the teams by score and by actor id, the
    /// battles under way by id and by the attacking player's actor id, and its repeating timers,
    /// which Update runs on the game clock.
    /// </summary>
    public class LadderComponent : Component
    {
        public static LadderComponent Instance;

        // Redis keys guessed: nothing else names them.
        public readonly string HASH_KEY = "Ladder";

        public readonly string TEAM_HASH_KEY = "LadderTeam";

        public long DailyBalanceTime;

        public long WeeklyBalanceTime;

        public List<LadderTeamData> Teams;

        public Dictionary<long, LadderTeamData> TeamDict;

        public readonly Dictionary<long, LadderBattle> Battles = new Dictionary<long, LadderBattle>();

        public readonly Dictionary<long, LadderBattle> Player2Battles = new Dictionary<long, LadderBattle>();

        private class RepeatTimer
        {
            public long Time;
            public long Period;
            public Action Callback;
        }

        private readonly List<RepeatTimer> repeats = new List<RepeatTimer>();

        public LadderTeamData GetTeam(long actorId)
        {
            if (this.TeamDict == null)
            {
                return null;
            }
            return this.TeamDict.TryGetValue(actorId, out var team) ? team : null;
        }

        public LadderBattle GetBattleByPlayer(long actorId)
        {
            return this.Player2Battles.TryGetValue(actorId, out var battle) ? battle : null;
        }

        /// <summary>
        /// Drops the battle and its attacker's entry (when that entry is still this battle).
        /// </summary>
        public void RemoveBattle(long id)
        {
            if (!this.Battles.Remove(id, out var battle))
            {
                return;
            }
            if (this.GetBattleByPlayer(battle.Attacker) == battle)
            {
                this.Player2Battles.Remove(battle.Attacker);
            }
        }

        /// <summary>
        /// Runs the callback after delayMs, then every periodMs (game clock, milliseconds).
        /// </summary>
        public void Repeat(long delayMs, long periodMs, Action callback)
        {
            this.repeats.Add(new RepeatTimer { Time = DateMgr.Game.GetMillisecond() + delayMs, Period = periodMs, Callback = callback });
        }

        public void Update()
        {
            if (this.repeats.Count == 0)
            {
                return;
            }
            long now = DateMgr.Game.GetMillisecond();
            foreach (RepeatTimer timer in this.repeats.ToArray())
            {
                if (timer.Time > now)
                {
                    continue;
                }
                timer.Time += timer.Period;
                try
                {
                    timer.Callback();
                }
                catch (Exception e)
                {
                    Log.Error(e);
                }
            }
        }

        /// <summary>
        /// Stops the repeating timers (before Init sets them again).
        /// </summary>
        public void ClearRepeats()
        {
            this.repeats.Clear();
        }

        protected override void OnDisposed()
        {
            this.repeats.Clear();
            this.Battles.Clear();
            this.Player2Battles.Clear();
            if (Instance == this)
            {
                Instance = null;
            }
            base.OnDisposed();
        }
    }
}
