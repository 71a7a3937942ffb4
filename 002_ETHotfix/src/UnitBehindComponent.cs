/*
 * Tracks a unit that stands behind its teammates. EnterBehind hides the health bar, marks the team
 * data and raises the unit's selectable counter once; ExitBehind undoes each of these and runs any
 * stored exit callback. RefreshUnits is the check for leaving. While the unit is behind, it counts
 * living teammates other than the unit and its own summons, and exits when fewer than CheckNum are
 * found. m_CanSelectValue records how many AddCanSelect calls this component made, so exit
 * releases exactly that many.
 */
using ETModel;
using System;

namespace ETHotfix
{
    /// <summary>
    /// 单位的幕后组件
    /// </summary>
    [HideInHierarchy]
    public class UnitBehindComponent : BattleComponent
    {
        /// <summary>
        /// Clear cancels this on enter, exit and dispose if it is set.
        /// </summary>
        private BattleCancellationTokenSource m_Cancel;
        private bool m_InBehind;
        private bool m_InAnim;
        private System.Action m_ExitAction;
        private int m_CanSelectValue;
        private SubUnit m_Unit;

        /// <summary>
        /// 在幕后
        /// </summary>
        public bool InBehind
        {
            get
            {
                return m_InBehind;
            }
            private set
            {
                m_InBehind = value;
            }
        }

        /// <summary>
        /// 在幕后中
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

        /// <summary>
        /// 检查幕后数量
        /// </summary>
        public int CheckNum { get; private set; }

        protected override void OnAwake()
        {
            // The parent's unit is cast to SubUnit; if the cast gives null, EnterBehind does
            // nothing.
            m_Unit = GetParent<BasicUnit>().Unit as SubUnit;
            m_CanSelectValue = 0;
        }

        protected override void OnDisposed()
        {
            base.OnDisposed();

            Clear();
            m_InBehind = false;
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
        /// 刷新单位数量
        /// </summary>
        public void RefreshUnits()
        {
            var unitComponent = BattleField?.BattleUnit;
            if (unitComponent == null || !InBehind)
            {
                return;
            }

            // The loop stops as soon as CheckNum teammates are found. For example, with CheckNum
            // 2, two teammates keep the unit behind, and only one triggers ExitBehind.
            int tmpCount = 0;
            // 这里只需要比幕后数量多就好了
            for (int s = 0; s < BattleUnitComponent.UnitSites.Length; s++)
            {
                int site = BattleUnitComponent.UnitSites[s];
                var tmpIds = unitComponent.GetSiteUnitsByCamp(m_Unit.BattleCamp, site);
                for (int i = 0; i < tmpIds.Length; i++)
                {
                    var tmp = unitComponent.Get(tmpIds[i]);
                    // A teammate counts only if it is alive, is not this unit and shares the same
                    // TeamData; the camp is already fixed by the query.
                    if (tmp != null && !tmp.IsDie && tmp != m_Unit && tmp.TeamData == m_Unit.TeamData)
                    {
                        // 自己召唤的单位不能算
                        if (tmp.IsSummon && tmp.MasterID == m_Unit.Id)
                        {
                            continue;
                        }

                        tmpCount++;
                        if (tmpCount >= CheckNum)
                        {
                            return;
                        }
                    }

                }
            }

            ExitBehind();
        }

        /// <summary>
        /// 进入幕后
        /// </summary>
        public void EnterBehind(int checkNum = 1)
        {
            // A repeated enter does nothing, so the counter is raised at most once per stay.
            if (InBehind || m_Unit == null || m_Unit.IsDie)
            {
                return;
            }

            BattleField.BattleInfo.AddLog($"{m_Unit.GetName()}  进入幕后");

            this.Clear();
            this.InBehind = true;
            this.CheckNum = checkNum;
            m_Unit.TeamData?.RefreshBehindData(m_Unit.Id, true);
            m_Unit.BarComponent?.ShowBar(false);

            // 增加允许使用技能最大值
            m_Unit.AddCanSelect();
            m_CanSelectValue++;
        }

        /// <summary>
        /// 退出幕后
        /// </summary>
        public void ExitBehind()
        {
            if (!InBehind)
            {
                return;
            }

            InBehind = false;
            BattleField.BattleInfo.AddLog($"{m_Unit.GetName()}  离开幕后");

            this.Clear();
            m_Unit.TeamData?.RefreshBehindData(m_Unit.Id, false);

            if (m_CanSelectValue > 0)
            {
                // The release is passed as a negative amount equal to the number of raises made.
                m_Unit.ReleaseCanSelect(-m_CanSelectValue);
                m_CanSelectValue = 0;
            }

            if (m_ExitAction != null)
            {
                // The exit callback runs once and is then cleared.
                m_ExitAction();
                m_ExitAction = null;
            }

            m_Unit.BarComponent?.ShowBar(true);
        }
    }

}
