/*
 * Each battle frame, this steers a sub-unit toward the enemy picked by the fight component, unless
 * the unit is dead, stopped, AI-driven, attacking or already moving. It subscribes to the frame
 * timer on awake and unsubscribes on dispose, and both steps are skipped in Explore battles, so
 * the two checks must stay matched.
 */
using ETModel;

namespace ETHotfix
{
    [HideInHierarchy]
    public class UnitPathComponent : BattleComponent
    {
        public long TargetId;

        private SubUnit m_Unit;

        protected override void OnAwake()
        {
            // The parent's unit must be a SubUnit, since the cast otherwise yields null.
            m_Unit = GetParent<BasicUnit>().Unit as SubUnit;
            TargetId = 0;
            if (m_Unit.BattleType == BattleType.Explore)
            {
                return;
            }
            m_Unit.BattleField.FrameTimer.BattleFrameUpdate += OnBattleUpdate;
        }
        
        protected override void OnDisposed()
        {
            if (m_Unit.BattleType != BattleType.Explore)
            {
                m_Unit.BattleField.FrameTimer.BattleFrameUpdate -= OnBattleUpdate;
            }
            base.OnDisposed();
            m_Unit = null;
        }

        public void OnBattleUpdate()
        {
            if (!m_Unit.BattleField.InBattle || m_Unit.IsDie) return;
            if (m_Unit.RefData.Speed <= 0) return; //在一定条件下，静止不动
            if (m_Unit.InCustomAI) return;
            if (m_Unit.IsUnAbleMove) return;
            if (m_Unit.UnitState == UnitState.Attack || m_Unit.MoveComponent.IsMoving)
            {
                return;
            }
            if (m_Unit.BattleField.OutBattleField(m_Unit.Position,m_Unit.FullBodyWidth))
            {
                // A unit outside the field gets target 0 instead of an enemy id.
                m_Unit.MoveComponent.SetMoveTarget(0, m_Unit.UnitData.Speed);
                return;
            }
            var targetUnit = BattleField.FightComponent.GetEnemyUnit(m_Unit.Id);
            if (targetUnit == null || targetUnit.IsDie)
            {
                // A running unit with no live enemy drops to Idle, except in Explore battles.
                if (m_Unit.UnitState == UnitState.Run && BattleField.BattleType != BattleType.Explore)
                {
                    m_Unit.SetUnitState(UnitState.Idle);
                }
                return;
            }

            // Holds the last chased enemy and is not reset when that enemy dies.
            TargetId = targetUnit.Id;
            m_Unit.MoveComponent.SetMoveTarget(TargetId, m_Unit.UnitData.Speed);
        }
    }
}
