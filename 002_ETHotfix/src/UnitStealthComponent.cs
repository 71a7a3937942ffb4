/*
 * Puts a unit into stealth. EnterStealth hides the bar and switches custom AI on, then waits a
 * fixed 250 ms in place of an animation. It then sets the unit to Run, runs the callback, switches
 * AI off and raises the selectable counter once. ExitStealth cancels a pending wait and releases
 * the counter if it was raised, or else ends an unfinished entry. It then runs the exit callbacks
 * and shows the bar.
 */
using ETModel;
using System;

namespace ETHotfix
{
    /// <summary>
    /// 单位的隐身组件
    /// </summary>
    [HideInHierarchy]
    public class UnitStealthComponent : BattleComponent
    {
        /// <summary>
        /// A new token source is made on each entry; Clear cancels it so the 250 ms wait returns
        /// false.
        /// </summary>
        private BattleCancellationTokenSource m_Cancel;
        private bool m_InStealth;
        private bool m_InAnim;
        private System.Action m_ExitAction;
        private int m_CanSelectValue;
        private SubUnit m_Unit;

        /// <summary>
        /// 在隐身
        /// </summary>
        public bool InStealth
        {
            get
            {
                return m_InStealth;
            }
            private set
            {
                m_InStealth = value;
            }
        }

        /// <summary>
        /// 在隐身中
        /// </summary>
        public bool InAnim
        {
            get
            {
                return m_InAnim;
            }
            private set
            {
                m_InAnim = value;
            }
        }

        protected override void OnAwake()
        {
            m_Unit = GetParent<BasicUnit>().Unit as SubUnit;
            m_CanSelectValue = 0;
        }

        protected override void OnDisposed()
        {
            base.OnDisposed();

            Clear();
            m_InStealth = false;
            m_ExitAction = null;
            m_InAnim = false;
            m_CanSelectValue = 0;
        }

        private void Clear()
        {
            if (m_Cancel != null)
            {
                m_Cancel.Cancel();
                m_Cancel = null;
            }
        }

        /// <summary>
        /// 进入隐身
        /// </summary>
        public async ETTask EnterStealth(System.Action action = null)
        {
            // Entering while already in stealth, or while dead, does nothing.
            if (InStealth || m_Unit == null || m_Unit.IsDie)
            {
                return;
            }

            this.Clear();
            m_Cancel = BattleComponent.Create<BattleCancellationTokenSource>(BattleField, null);
            this.InStealth = true;
            this.InAnim = true;

            m_Unit.RefreshCustomeAI(true);
            m_Unit.BarComponent?.ShowBar(false);

            this.DoEnter().Coroutine();

            // 这里不等待动画，等待固定时间视为动画完成
            var wait = await m_Unit.BattleField.FrameTimer.WaitAsync(250, m_Cancel.Token);
            if (!wait)
            {
                // Returning here leaves InAnim true and the counter unraised, so ExitStealth's
                // InAnim branch performs the cleanup.
                return;
            }

            InAnim = false;

            if (!m_Unit.IsDie)
            {
                m_Unit.SetUnitState(UnitState.Run);
            }
            if (action != null)
            {
                action();
            }

            m_Unit.RefreshCustomeAI(false);

            // 进入隐身状态 计数+1
            m_Unit.AddCanSelect();
            m_CanSelectValue++;
        }

        private async ETVoid DoEnter()
        {
        }

        /// <summary>
        /// 退出隐身
        /// </summary>
        public void ExitStealth(System.Action action = null)
        {
            if (!InStealth)
            {
                return;
            }

            InStealth = false;
            this.Clear();

            // 可寻址数已经完成的话，移除寻址数
            if (m_CanSelectValue > 0)
            {
                m_Unit.ReleaseCanSelect(-m_CanSelectValue);
                m_CanSelectValue = 0;
            }
            else if (InAnim)
            {
                // 如果释放时候状态还没结束强制结束下隐身
                InAnim = false;
                m_Unit.RefreshCustomeAI(false);
            }

            // The stored exit callback runs before the one passed to this call.
            if (m_ExitAction != null)
            {
                m_ExitAction();
                m_ExitAction = null;
            }

            if (action != null)
            {
                action();
            }

            m_Unit.BarComponent?.ShowBar(true);
        }
    }

}
