using ETModel;

namespace ETHotfix
{
    public partial class AttackComponent
    {
        /// <summary>
        /// The unit's shot at its enemy (FightComponent's choice; with find, chosen anew when the
        /// old one can no longer be fought); null when it has none. The random stream is the
        /// caller's, kept for shots that pick at random: the enemy choice here takes none.
        /// </summary>
        public ShootData GetShootData(bool find, RandomX random)
        {
            if (m_Unit == null || m_Unit.IsDie)
            {
                return null;
            }
            SubUnit target = BattleField.FightComponent.GetEnemyUnit(m_Unit.Id, find);
            if (target == null)
            {
                return null;
            }
            return new ShootData { TargetId = target.Id, Distance = (target.Position - m_Unit.Position).magnitude2.int_value };
        }
    }
}
