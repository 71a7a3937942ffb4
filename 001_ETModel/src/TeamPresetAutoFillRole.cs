namespace ETModel
{
    /// <summary>
    /// The battle role a hero fills in an auto-filled team (Any for a slot open to all and for non-heroes).
    /// </summary>
    public enum TeamPresetAutoFillRole
    {
        // Any is 0 (non-heroes get role 0); the others are guessed.
        Any = 0,
        Vanguard = 1,
        Output = 2,
        Support = 3,
    }
}
