namespace ETHotfix
{
    /// <summary>
    /// The display layer a unit is drawn on; the server names none.
    /// </summary>
    public enum LayerType
    {
    }
}
