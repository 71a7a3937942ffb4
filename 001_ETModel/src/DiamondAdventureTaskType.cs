namespace ETModel
{
    /// <summary>
    /// The task types of a diamond adventure run (DiamondAdventure.GetTaskValue).
    /// </summary>
    public enum DiamondAdventureTaskType
    {
        // NodePass is 2, the type the numbered call adds to when a node is passed; the others are guessed.
        NodePass = 2,
        Boss = 3,
        Auto = 4,
    }
}
