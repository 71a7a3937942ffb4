namespace ETModel
{
    /// <summary>
    /// The event of a diamond adventure node (DiamondAdventureDataConfig.EventType): a pass, a
    /// battle (normal or elite), the wheel or a box.
    /// </summary>
    public enum DiamondAdventureEventType
    {
        // Numbers guessed from the commands' order (PassPort first, then the battles, wheel, box);
        // no data file shows the EventType column.
        PassPort = 1,
        NormalBattle = 2,
        EliteBattle = 3,
        Wheel = 4,
        Box = 5,
    }
}
