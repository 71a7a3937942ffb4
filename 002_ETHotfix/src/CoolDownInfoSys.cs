/*
 * Tracks named cooldown timers grouped by an owner id. After Awake subscribes the component to the
 * frame timer, each tick lowers every timer by a fixed 0.2. A timer that reaches zero is marked
 * done and raises OnComplete once, until Reset restarts it from its interval.
 */
using System;
using System.Collections.Generic;

namespace ETHotfix
{
    public class CoolDownInfo
    {
        public string Name { get; }
        public float Interval { get; }
        public float RemainTime { get; private set; }
        public bool IsDone { get; private set; }
        
        public event CoolDownComplete OnComplete;

        public CoolDownInfo(string name, float interval)
        {
            Name = name;
            Interval = interval;
            RemainTime = interval;
            IsDone = false;
        }

        /// <summary>
        /// Clamps to [0, Interval], so a negative offset adds time. Reaching 0 here does not mark
        /// the timer done; the next Update does.
        /// </summary>
        public void OffSet(float offset)
        {
            RemainTime -= offset;
            RemainTime = Math.Max(RemainTime, 0f);
            RemainTime = Math.Min(RemainTime, Interval);
        }
        
        public void Reset()
        {
            RemainTime = Interval;
            IsDone = false;
        }

        public void Update()
        {
            if (IsDone)
            {
                return;
            }
            
            // Subtracts a fixed 0.2 per tick whatever the real frame length, so an interval of 1
            // completes on the fifth tick.
            RemainTime -= 0.2f;
            if (RemainTime <= 0)
            {
                IsDone = true;
                OnComplete?.Invoke(this);
            }
        }
    }
    
    public class BattleCoolDownComponent : BattleComponent
    {
        public BattleFrameTimerComponent BattleFrame;
        public Dictionary<long, Dictionary<string, CoolDownInfo>> CoolDownInfos = new Dictionary<long, Dictionary<string, CoolDownInfo>>();
        
        /// <summary>
        /// Must be called, or no timer ever advances.
        /// </summary>
        public void Awake(BattleFrameTimerComponent battleFrame)
        {
            BattleFrame = battleFrame;
            BattleFrame.BattleFrameUpdate += Update;
        }
        
        protected override void OnDisposed()
        {
            CoolDownInfos.Clear();
            CoolDownInfos = null;
        }

        private void Update()
        {
            // OnComplete handlers run inside this loop, so they must not add or remove cooldowns,
            // since changing a dictionary while it is enumerated throws.
            foreach (var dic in CoolDownInfos)
            {
                foreach (var info in dic.Value)
                {
                    info.Value?.Update();
                }
            }
        }

        public CoolDownInfo AddCoolDownInfo(long id, string name, float interval, CoolDownComplete onComplete = null)
        {
            CoolDownInfo info = new CoolDownInfo(name, interval);
            info.OnComplete += onComplete;
            return AddCoolDownInfo(id, info);
        }

        public CoolDownInfo AddCoolDownInfo(long id, CoolDownInfo info)
        {
            if (this.CoolDownInfos.TryGetValue(id, out var dic))
            {
                // A second cooldown with the same name for the same id throws ArgumentException,
                // and a null name throws.
                dic.Add(info.Name, info);
            }
            else
            {
                this.CoolDownInfos.Add(id, new Dictionary<string, CoolDownInfo>()
                {
                    { info.Name, info },
                });
            }
            return info;
        }

        public CoolDownInfo GetCoolDownInfo(long id, string name)
        {
            // Returns null when either the id or the name is unknown.
            if (!this.CoolDownInfos.TryGetValue(id, out var dic))
            {
                return null;
            }
            if (!dic.TryGetValue(name, out var info))
            {
                return null;
            }

            return info;
        }
    }
}
