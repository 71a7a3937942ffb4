/*
 * Holds one battle field's tweens and advances them on each battle frame of its FrameTimer, whose
 * FixedTime is the tween clock and WaitAsync the interval wait. Create takes tweens from a pool
 * and tracks them; finished ones are killed, disposed and dropped during the frame update, and the
 * rest are killed and disposed with the component.
 */
using System.Collections.Generic;
using ETModel;

namespace ETHotfix
{
    public class BattleTweenComponent : BattleComponent
    {
        private BaseBattleField m_BattleField;
        private List<Tween> m_Tweens;

        protected override void OnAwake()
        {
            m_BattleField = GetParent<BaseBattleField>();
            m_Tweens = new List<Tween>();
            
            // OnAwake needs the parent's FrameTimer to exist; OnDisposed undoes this subscription.
            m_BattleField.FrameTimer.BattleFrameUpdate += Update;
        }

        protected override void OnDisposed()
        {
            if (m_BattleField?.FrameTimer != null)
            {
                m_BattleField.FrameTimer.BattleFrameUpdate -= Update; 
            }

            for (var i = 0; i < m_Tweens.Count; i++)
            {
                m_Tweens[i].Kill();
                m_Tweens[i].Dispose();
            }
            m_Tweens = null;
        }

        public void Update()
        {
            Update(m_Tweens);
        }

        private void Update(List<Tween> tweens)
        {
            // The index steps back after each RemoveAt so the element moved into slot i is not
            // skipped.
            for (var i = 0; i < tweens.Count; i++)
            {
                var t = tweens[i];
                if (t == null)
                {
                    tweens.RemoveAt(i);
                    i--;
                    continue;
                }
                
                if (t.IsCompleted)
                {
                    t.Kill();
                    t.Dispose();
                    tweens.RemoveAt(i);
                    i--;
                    continue;
                }
                
                t.Update();
            }
        }
        
        private float GetTweenTime()
        {
            return m_BattleField.FrameTimer.FixedTime;
        }
        
        private ETTask<bool> GetTweenTimeInteval(ETCancellationToken token)
        {
            return m_BattleField.FrameTimer.WaitAsync(0, token);
        }

        public Tween Create()
        {
            var tween = Pool<Tween>.Take(true);
            tween.TweenTime(GetTweenTime).TweenTimeInterval(GetTweenTimeInteval);
            
            m_Tweens.Add(tween);
            return tween;
        }

        /// <summary>
        /// Same as Create.
        /// </summary>
        public Tween CreateDisplay()
        {
            return Create();
        }
    }
}
