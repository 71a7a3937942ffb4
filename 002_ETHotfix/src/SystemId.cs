namespace ETHotfix
{
    /// <summary>
    /// The unlock ids (Player.IsUnlock) of the systems a preset's skills come from.
    /// </summary>
    public enum SystemId
    {
        // As TeamPresetAutoFillServerService numbers them (ShapeSystemId, CollectionSystemId, EngramForgeSystemId).
        Shape = 6,
        Collection = 7,
        EngramForge = 164,
    }
}
