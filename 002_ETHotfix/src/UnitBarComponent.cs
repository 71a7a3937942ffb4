/*
 * Registers itself as the unit's bar component, adds life and skill components to the unit's
 * logic, and decides whether a bar is shown. Bars appear only in battles, and never for battle
 * castles, armies, armor or races numbered 998 and up. A visible bar starts at once if the battle
 * is already running; otherwise it waits for the StartBattle event.
 */
using System;
using ETModel;

namespace ETHotfix
{
    [HideInHierarchy]
    public class UnitBarComponent : BattleComponent
    {
        private SubUnit m_Unit;
        protected override void OnAwake()
        {
            m_Unit = GetParent<BasicUnit>().Unit as SubUnit;
            m_Unit.BarComponent = this;
            var barVisable = m_Unit.BattleType != BattleType.None && !m_Unit.UnitData.IsBattleCastle && !m_Unit.UnitData.IsArmy && !m_Unit.UnitData.IsArmor && (int)m_Unit.RefData.UnitRace < 998;
            m_Unit.Logic.AddComponent<UnitLifeComponent>();
            m_Unit.Logic.AddComponent<UnitSkillComponent>();
            if (barVisable)
            {
                if (m_Unit.BattleType != BattleType.None && m_Unit.BattleField.InBattle)
                {
                    OnStartBattle();
                }
                else
                {
                    this.Subscribe("StartBattle", OnStartBattle);
                }
            }
        }
        protected override void OnDisposed()
        {
            base.OnDisposed();
            // The unit's reference is cleared before m_Unit, so the unit no longer points at a
            // disposed bar.
            m_Unit.BarComponent = null;
            m_Unit = null;
        }
        private void OnStartBattle()
        {
        }
        /// <summary>
        /// 显示条
        /// </summary>
        public void ShowBar(bool isShow)
        {
        }
        public void RefreshBarPos()
        {
        }
        public void SetOtherBar(int type, float percent = -1)
        {
        }
        public void RefreshOther(float percent, bool isMove = false)
        {
        }
        public void SetOtherState(bool isShow)
        {
        }
        public void PlayGuide(Fix64 time)
        {
        }
        public void PlayGuideFail()
        {
        }
        public void SetGuideState(bool isShow)
        {
        }
    }
}
