namespace ETModel
{
    /// <summary>
    /// The kind of unit a slot of an auto-filled team takes (Any for all).
    /// </summary>
    public enum TeamPresetAutoFillUnitKind
    {
        // Any is 0; the others are guessed.
        Any = 0,
        Hero = 1,
        Guard = 2,
        Charger = 3,
        Reinforcement = 4,
        Army = 5,
        Turret = 6,
        Armor = 7,
    }
}
