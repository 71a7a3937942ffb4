using System;
using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// A chain of nodes (state changes) at offsets in seconds from the start of a loop, on the game
    /// clock. Each node reached sets State and runs the handler, awaited before the next one. With
    /// an interval the chain repeats: the next loop starts one interval later, or at the first
    /// interval boundary after the last node if the chain is longer. Offset delays every node
    /// (a client following a server). At Start, SkipLoop jumps to the loop holding now instead of
    /// running the missed ones, and SkipNode passes the nodes already gone without running them.
    /// </summary>
    public class ChainTimer : IDisposable
    {
        private readonly List<(long time, int state)> nodes = new List<(long, int)>();

        private int index = -1;

        private long baseTime;

        private int intervalCount;

        private TimeUnitType intervalUnit;

        private long offset;

        private bool debug;

        private bool skipLoop;

        private bool skipNode;

        private Func<ChainTimer, ETTask> handler;

        private long timerId;

        private int version;

        public string Name { get; private set; }

        public long StartTime { get; private set; }

        public long EndTime { get; private set; }

        public int State { get; private set; }

        public static ChainTimer Create(string name)
        {
            return new ChainTimer { Name = name };
        }

        public ChainTimer SetTime(long startTime, long endTime = 0)
        {
            this.baseTime = this.StartTime = startTime;
            this.EndTime = endTime;
            return this;
        }

        public ChainTimer SetTime(string startTime)
        {
            return this.SetTime(DateMgr.Game.GetTime(startTime));
        }

        public ChainTimer SetInterval(int count, TimeUnitType unit)
        {
            this.intervalCount = count;
            this.intervalUnit = unit;
            return this;
        }

        public ChainTimer SetOffset(long seconds)
        {
            this.offset = seconds;
            return this;
        }

        public ChainTimer ConfigDebug(bool value)
        {
            this.debug = value;
            return this;
        }

        public ChainTimer ConfigSkipLoop(bool value)
        {
            this.skipLoop = value;
            return this;
        }

        public ChainTimer ConfigSkipNode(bool value = true)
        {
            this.skipNode = value;
            return this;
        }

        /// <summary>A node at time seconds from the loop start.</summary>
        public ChainTimer AddNode(long time, int state = 0)
        {
            this.nodes.Add((time, state));
            return this;
        }

        /// <summary>A node time seconds after the one before it.</summary>
        public ChainTimer AppendNode(long time, int state = 0)
        {
            return this.AddNode((this.nodes.Count > 0 ? this.nodes[this.nodes.Count - 1].time : 0) + time, state);
        }

        public ChainTimer SetHandler(Action<ChainTimer> action)
        {
            this.handler = timer =>
            {
                action(timer);
                return ETTask.CompletedTask;
            };
            return this;
        }

        public ChainTimer SetHandler(Func<ChainTimer, ETTask> action)
        {
            this.handler = action;
            return this;
        }

        public void Start()
        {
            this.Start(0, 0);
        }

        /// <summary>Resumes the loop begun at startTime (0: the one set) after the node of state (0: none).</summary>
        public void Start(long startTime, int state)
        {
            this.Stop();
            this.StartTime = startTime > 0 ? startTime : this.baseTime;
            this.State = state;
            this.index = state == 0 ? -1 : this.nodes.FindLastIndex(n => n.state == state);
            long now = DateMgr.Game.Now - this.offset;
            if (this.skipLoop && this.intervalCount > 0)
            {
                while (this.NextLoopsTime <= now)
                {
                    this.StartTime = this.NextLoopsTime;
                    this.index = -1;
                }
            }

            if (this.skipNode)
            {
                while (this.index + 1 < this.nodes.Count && this.StartTime + this.nodes[this.index + 1].time <= now)
                {
                    this.State = this.nodes[++this.index].state;
                }
            }

            this.Run().Coroutine();
        }

        private void Stop()
        {
            ++this.version;
            TimerComponent.Instance?.Remove(this.timerId);
            this.timerId = 0;
        }

        private async ETVoid Run()
        {
            int running = this.version;
            while (running == this.version)
            {
                long now = DateMgr.Game.Now - this.offset;
                if (this.index + 1 >= this.nodes.Count)
                {
                    if (this.intervalCount <= 0 || this.NextLoopsTime > now)
                    {
                        if (this.intervalCount > 0)
                        {
                            this.Schedule(this.NextLoopsTime);
                        }

                        return;
                    }

                    this.StartTime = this.NextLoopsTime;
                    this.index = -1;
                    continue;
                }

                long time = this.StartTime + this.nodes[this.index + 1].time;
                if (time > now)
                {
                    this.Schedule(time);
                    return;
                }

                this.State = this.nodes[++this.index].state;
                if (this.debug)
                {
                    Log.Debug($"[{this.Name}({this.StartTimeDesc})] state {this.State} at {this.GetNodeTimeDesc()}");
                }

                try
                {
                    // A timer without a handler only keeps its state (its owner reads it).
                    if (this.handler != null)
                    {
                        await this.handler(this);
                    }
                }
                catch (Exception e)
                {
                    Log.Error(e);
                }
            }
        }

        private void Schedule(long time)
        {
            int running = this.version;
            long delay = (time + this.offset) * 1000 - DateMgr.Game.GetMillisecond();
            this.timerId = TimerComponent.Instance.Delay(Math.Max(0, delay), () =>
            {
                if (running == this.version)
                {
                    this.Run().Coroutine();
                }
            });
        }

        public long PrevLoopsTime => DateMgr.Game.GetOffsetTime(this.StartTime, -this.intervalCount, this.intervalUnit);

        /// <summary>The start of the next loop: one interval on, and after the last node.</summary>
        public long NextLoopsTime
        {
            get
            {
                long last = this.StartTime + (this.nodes.Count > 0 ? this.nodes[this.nodes.Count - 1].time : 0);
                long next = DateMgr.Game.GetOffsetTime(this.StartTime, this.intervalCount, this.intervalUnit);
                for (int i = 2; next <= last && this.intervalCount > 0; ++i)
                {
                    next = DateMgr.Game.GetOffsetTime(this.StartTime, i * this.intervalCount, this.intervalUnit);
                }

                return next;
            }
        }

        public string StartTimeDesc => DateMgr.Game.GetTimeDesc(this.StartTime, "yyyy-MM-dd HH:mm:ss");

        /// <summary>The time of the node reached last (the loop start before the first).</summary>
        public long GetNodeTime()
        {
            return this.StartTime + (this.index >= 0 ? this.nodes[this.index].time : 0);
        }

        public string GetNodeTimeDesc()
        {
            return DateMgr.Game.GetTimeDesc(this.GetNodeTime(), "yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>The time of the first node of the state in this loop; 0 when there is none.</summary>
        public long GetStateTime(int state)
        {
            int i = this.nodes.FindIndex(n => n.state == state);
            return i < 0 ? 0 : this.StartTime + this.nodes[i].time;
        }

        /// <summary>The state in force at the time in this loop; -1 before its first node.</summary>
        public int GetTimeState(long time)
        {
            int state = -1;
            foreach ((long t, int s) in this.nodes)
            {
                if (this.StartTime + t > time)
                {
                    break;
                }

                state = s;
            }

            return state;
        }

        public bool IsGreaterOrEqual(int state)
        {
            return this.State >= state;
        }

        public bool IsInRange(int min, int max)
        {
            return this.State >= min && this.State <= max;
        }

        public bool IsInRangeNoEnd(int min, int max)
        {
            return this.State >= min && this.State < max;
        }

        public void Dispose()
        {
            this.Stop();
            this.handler = null;
        }
    }
}
