namespace ETModel
{
    /// <summary>
    /// An ability that is only on or off (the switch kind beside ValueAbility and MultAbility).
    /// </summary>
    public class Ability : Pool<Ability>, IAbility
    {
        private bool m_IsActive;
        private AbilityTag m_Tag = AbilityTag.None;

        public bool IsActive => this.m_IsActive;

        public AbilityTag AbilityTag => this.m_Tag;

        public static Ability Create(AbilityTag tag)
        {
            Ability ability = Take(true);
            ability.m_Tag = tag;
            ability.m_IsActive = true;
            return ability;
        }

        public void OnDispose()
        {
            this.m_IsActive = false;
            this.Dispose();
        }
    }
}
