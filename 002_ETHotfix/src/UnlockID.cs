namespace ETHotfix
{
    /// <summary>
    /// Unlock kinds by name (Role.IsUnlock): the online reward is kind 134, whose unlock starts its
    /// clock (PlayerExtension.DoUnlock).
    /// </summary>
    public enum UnlockID
    {
        Online = 134,
        // Guessed, after the numbered unlock kinds the code uses (up to 172): the holy vault, the home
        // guard's endless mode, the battle jump and the lode jump.
        HolyVault = 180,
        HomeGuardAdvanced = 181,
        JumpBattle = 182,
        Lode = 183,
    }
}
