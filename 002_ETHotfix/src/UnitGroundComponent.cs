/*
 * Handles a unit going underground. Both entry methods hide the bar, switch the move motion to
 * "Move2", play "Down" and step the unit along x each frame until the animation callback clears
 * InAnim, then raise the selectable counter. EnterGroundEx then keeps the unit wandering between
 * random points inside its left and right limits until its time runs out or it is cancelled, and
 * then calls ExitGround. ExitGround restores the motion, cancels a running loop, releases the
 * counter and runs the exit callbacks. Each entry creates a BattleCancellationTokenSource so that
 * Clear can stop a pending frame wait.
 */
using ETModel;
using System;

namespace ETHotfix
{
    /// <summary>
    /// 单位的地遁组件
    /// </summary>
    public class UnitGroundComponent : BattleComponent
    {
        /// <summary>
        /// A new token source is made on each entry. Clear cancels it, which disposes it and makes
        /// a pending wait return false.
        /// </summary>
        private BattleCancellationTokenSource m_Cancel;
        private bool m_InGround;
        private bool m_InAnim;
        /// <summary>
        /// Set only by EnterGroundEx and run once by ExitGround.
        /// </summary>
        private System.Action m_ExitAction;
        /// <summary>
        /// Number of AddCanSelect calls made by this component that ExitGround must release.
        /// </summary>
        private int m_CanSelectValue;
        private SubUnit m_Unit;

        /// <summary>
        /// 在地下
        /// </summary>
        public bool InGround
        {
            get
            {
                return m_InGround;
            }
            private set
            {
                m_InGround = value;
            }
        }

        /// <summary>
        /// 在地遁中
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
            m_InGround = false;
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
        /// 进入地下
        /// </summary>
        public async ETTask EnterGround(System.Action action = null)
        {
            // Entering while already underground, or while dead, does nothing.
            if (InGround || m_Unit == null || m_Unit.IsDie)
            {
                return;
            }

            // Cancels any earlier entry before creating the new token source.
            this.Clear();
            m_Cancel = BattleComponent.Create<BattleCancellationTokenSource>(BattleField, null);
            this.InGround = true;
            this.InAnim = true;
            m_Unit.BarComponent?.ShowBar(false);

            // Custom AI is switched on for the entry animation and switched off again once the
            // unit is in the ground.
            m_Unit.RefreshCustomeAI(true);

            // 进入地下的动画分成 共用的单独动作，然后需要有移动属性的Move
            m_Unit.UnitData.BattleData.SetOther("Motion_Move", "Move2");
            // The callback ends the step loop by clearing InAnim, switches the unit to Run unless
            // it is dead, then runs action.
            m_Unit.SpineBone.Play("Down", 1, () =>
            {
                InAnim = false;
                if (!m_Unit.IsDie)
                {
                    m_Unit.SetUnitState(UnitState.Run);
                }

                if (action != null)
                {
                    action();
                }
            });

            var targetPos = m_Unit.Position;
            // maxX is an absolute x bound. With Forward 1 and a start at x -2, the steps go -1.7,
            // -1.4 and so on until they are held at 0.3.
            float maxX = 0.3f * m_Unit.Forward;
            while (InAnim)
            {

                // 动作过程符腾移动
                targetPos.x += 0.3f * m_Unit.Forward;

                // 保证往源点需要移动
                if (m_Unit.Forward > 0)
                {
                    if (targetPos.x >= maxX)
                    {
                        targetPos.x = maxX;
                    }
                }
                else
                {
                    if (targetPos.x <= maxX)
                    {
                        targetPos.x = maxX;
                    }
                }

                m_Unit.RefreshBefore(targetPos);

                // A false result, as after Clear cancels m_Cancel, leaves the loop.
                var wait = await m_Unit.BattleField.FrameTimer.WaitAsync(0, m_Cancel.Token);
                if (!wait)
                {
                    // 需要关闭动画这里不能return
                    break;
                }
            }

            // A unit that died during the animation is never given the selectable raise.
            if (m_Unit.IsDie)
            {
                return;
            }

            // 进入地下状态 计数+1
            m_Unit.RefreshCustomeAI(false);
            m_Unit.AddCanSelect();
            m_CanSelectValue++;
        }

        /// <summary>
        /// 进入地下
        /// </summary>
        public async ETTask EnterGroundEx(System.Action action, System.Action exitAction = null, Fix64 time = default)
        {
            if (InGround || m_Unit == null || m_Unit.IsDie)
            {
                return;
            }

            // The exit callback is stored before entry so ExitGround can run it even while the
            // unit is still wandering.
            m_ExitAction = exitAction;
            this.Clear();
            m_Cancel = BattleComponent.Create<BattleCancellationTokenSource>(BattleField, null);
            this.InGround = true;
            this.InAnim = true;
            m_Unit.BarComponent?.ShowBar(false);

            // 优先需要刷新下动作
            m_Unit.RefreshCustomeAI(true);

            // On cancellation, for example when ExitGround runs during the wander, the unit
            // returns to Idle and its custom AI is switched off.
            m_Cancel.Token.Register(() =>
            {
                m_Unit.SetUnitState(UnitState.Idle);
                m_Unit.RefreshCustomeAI(false);
            });

            // 进入地下的动画分成 共用的单独动作，然后需要有移动属性的Move
            m_Unit.UnitData.BattleData.SetOther("Motion_Move", "Move2");
            m_Unit.SpineBone.Play("Down", 1, () =>
            {
                InAnim = false;
                if (!m_Unit.IsDie)
                {
                    m_Unit.SetUnitState(UnitState.Run);
                }

                if (action != null)
                {
                    action();
                }
            });

            var targetPos = m_Unit.Position;
            // Here the bound is 1 times Forward and each step is 0.6, so the entry covers more
            // ground than in EnterGround.
            float maxX = 1 * m_Unit.Forward;
            while (InAnim)
            {

                // 动作过程符腾移动
                targetPos.x += 0.6f * m_Unit.Forward;

                // 保证往源点需要移动
                if (m_Unit.Forward > 0)
                {
                    if (targetPos.x >= maxX)
                    {
                        targetPos.x = maxX;
                    }
                }
                else
                {
                    if (targetPos.x <= maxX)
                    {
                        targetPos.x = maxX;
                    }
                }

                m_Unit.RefreshBefore(targetPos);

                var wait = await m_Unit.BattleField.FrameTimer.WaitAsync(0, m_Cancel.Token);
                if (!wait)
                {
                    // Unlike EnterGround, cancellation here returns before the counter is raised.
                    return;
                }
            }

            if (m_Unit.IsDie)
            {
                return;
            }

            // 进入地下状态 计数+1
            m_Unit.AddCanSelect();
            m_CanSelectValue++;

            // 修正时间
            Fix64 passTime = Fix64.zero;

            // 在地下持续移动
            var moveCom = m_Unit.MoveComponent;

            // 不用管减速 图鉴中所有速度的减速等效
            Fix64 speed = moveCom != null ? moveCom.MoveSpeed : m_Unit.UnitData.Speed;

            // 获取极限坐标
            var limitX = Fix3.New(m_Unit.LeftLimit, m_Unit.RightLimit, Fix64.zero);

            // 先随机移动
            Fix64 targetX = m_Unit.Random.Next(limitX.x, limitX.y);

            // The walk starts toward the random target.
            int dir = targetX > m_Unit.Position.x ? 1 : -1;

            // 实际随机的偏左右幅度
            if (Fix64.Abs(targetX - m_Unit.Position.x) > 3)
            {
                targetX = m_Unit.Position.x + m_Unit.Random.Next(1.5f, 3f) * dir;
            }

            m_Unit.SetFlipX(dir < 0);

            bool arriveFlag = false;
            // The default time of zero wanders until exit or cancel. A positive time stops once
            // passTime reaches it, so a time of 2 allows about ten passes.
            while (InGround && (time <= 0 || passTime < time))
            {
                if (m_Unit.IsDie)
                {
                    return;
                }

                // 逻辑帧时间
                passTime += 0.2f;

                // Each pass moves 0.2 times speed in the current direction.
                var pos = m_Unit.Position + Fix3.right * (0.2f * speed * dir);

                // 判定方向 原地待命正常行进
                if (dir > 0)
                {
                    if (pos.x >= targetX)
                    {
                        arriveFlag = true;
                    }
                }
                else
                {
                    if (pos.x <= targetX)
                    {
                        arriveFlag = true;
                    }
                }

                // 达到后朝相反方向继续行进一步
                if (arriveFlag)
                {
                    // On reaching or passing the target, the unit snaps to it, turns round and
                    // picks a new target 1.5 to 4 units further, clamped to the limits.
                    pos.x = targetX;
                    dir = -dir;
                    targetX += m_Unit.Random.Next(1.5f, 4f) * dir;
                    targetX = Fix64.Clamp(targetX, limitX.x, limitX.y);
                    m_Unit.SetFlipX(dir < 0);
                    arriveFlag = false;
                }

                // 修正技能朝向
                m_Unit.RefreshBefore(pos);
                var wait = await m_Unit.BattleField.FrameTimer.WaitAsync(0, m_Cancel.Token);
                if (!wait)
                {
                    return;
                }
            }

            if (m_Unit.IsDie)
            {
                return;
            }

            m_Unit.SetUnitState(UnitState.Idle);
            m_Unit.RefreshCustomeAI(false);

            // When the time runs out, the unit is set to Idle with its AI off, then leaves the
            // ground normally.
            ExitGround();
        }

        /// <summary>
        /// 退出地下
        /// </summary>
        public void ExitGround(System.Action action = null)
        {
            if (!InGround)
            {
                return;
            }

            // For a dead or disposed unit this returns without clearing InGround.
            if (m_Unit == null || m_Unit.IsDisposed || m_Unit.IsDie)
            {
                return;
            }

            InGround = false;
            m_Unit.UnitData.BattleData.SetOther("Motion_Move", string.Empty);
            // Clearing here cancels the token, which fires the callback registered by
            // EnterGroundEx and stops its wander loop.
            this.Clear();

            if (m_CanSelectValue > 0)
            {
                m_Unit.ReleaseCanSelect(-m_CanSelectValue);
                m_CanSelectValue = 0;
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
