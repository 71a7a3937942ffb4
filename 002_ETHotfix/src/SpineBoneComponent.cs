/*
 * Drives a unit's animation-end callbacks on the battle frame timer instead of playing clips. Play
 * first fires any pending callback, then either hands death to DieAction or stores the new
 * callback and schedules it for the clip's length. The timer and a later Play both go through
 * InvokeAnimAction, which clears the callback before running it, so each callback runs at most
 * once. PlayDie disposes the component after DieAction calls back.
 */
using System;
using System.Collections.Generic;
using ETModel;
using UnityEngine;

namespace ETHotfix
{
    [HideInHierarchy]
    public class SpineBoneComponent : BattleComponent
    {
        private SubUnit m_Unit;
        private Action m_AnimAction;
        private int m_AnimIndex;
        private long m_AnimTimerId;
        private Action m_AnimTimerAction;
        public Action<SubUnit, Action> DieAction;
        public string AnimName => string.Empty;
        protected override void OnAwake()
        {
            m_Unit = GetParent<BasicUnit>().Unit as SubUnit;
            
            // Counts fired callbacks starting from 1, and is reset to 0 on dispose.
            m_AnimIndex = 1;
            m_AnimTimerId = 0;
        }
        
        /// <summary>
        /// A second dispose does nothing. The timer is removed before m_Unit is cleared because
        /// RemoveAnimTimer reaches the timer through it.
        /// </summary>
        protected override void DoDispose()
        {
            if (IsDisposed)
            {
                return;
            }
            DieAction = null;
            m_AnimAction = null;
            m_AnimIndex = 0;
            RemoveAnimTimer();
            
            m_Unit = null;
            base.DoDispose();
        }
        
        public void InvokeAnimAction()
        {
            if (m_AnimAction != null)
            {
                // The field is cleared before the call, so a callback that calls Play cannot run
                // itself again.
                var action = m_AnimAction;
                m_AnimAction = null;
                m_AnimIndex++;
                action();
            }
        }
        
        /// <summary>
        /// 动画
        /// </summary>
        public void Play(string motionType, float motionSpeed = 1.0f, Action action = null,  bool isLoop = false, bool isDie = false)
        {
            InvokeAnimAction();
            if (isDie && DieAction != null)
            {
                PlayDie(action);
                return;
            }
            if (action != null)
            {
                m_AnimAction = action;
                RemoveAnimTimer();
                // The delegate is cached once and reused for every timer.
                if (m_AnimTimerAction == null)
                {
                    m_AnimTimerAction = OnAnimTimer;
                }
                
                float time = m_Unit.GetAnimTime(motionType);
                m_AnimTimerId = m_Unit.BattleField.FrameTimer.Delay(FixHelper.MicroSec(time), m_AnimTimerAction);
            }
        }
        private void PlayDie(Action action)
        {
            DieAction(m_Unit, () =>
            {
                action?.Invoke();
                Dispose();
            });
        }
        
        private void OnAnimTimer()
        {
            m_AnimTimerId = 0;
            InvokeAnimAction();
        }

        private void RemoveAnimTimer()
        {
            if (m_AnimTimerId == 0)
            {
                return;
            }
            // The id is zeroed first, so the same timer is never removed twice.
            var id = m_AnimTimerId;
            m_AnimTimerId = 0;
            m_Unit?.BattleField?.FrameTimer?.Remove(id);
        }

        /// <summary>
        /// 召唤入场
        /// </summary>
        public void PlaySummon(bool isFall, Action endAction)
        {
            if (endAction != null)
            {
                // The end action is scheduled on the frame timer with a fixed delay of 200; with
                // no end action, nothing is scheduled.
                m_Unit.BattleField.FrameTimer.Delay(200, endAction);
            }
        }
    }
}
