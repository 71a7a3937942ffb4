namespace ETModel
{
    /// <summary>
    /// One ability of a unit: a switch (Ability), a value (ValueAbility) or values by key (MultAbility).
    /// </summary>
    public interface IAbility
    {
        AbilityTag AbilityTag { get; }

        bool IsActive { get; }

        /// <summary>
        /// Resets it and gives it back to its pool.
        /// </summary>
        void OnDispose();
    }
}
