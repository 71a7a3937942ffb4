namespace ETHotfix
{
    /// <summary>
    /// Unlock kinds by name (Role.IsUnlock): the online reward is kind 134, whose unlock starts its
    /// clock (PlayerExtension.DoUnlock).
    /// </summary>
    public enum UnlockID
    {
        Online = 134,
    }
}
