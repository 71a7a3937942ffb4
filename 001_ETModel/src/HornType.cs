namespace ETModel
{
    /// <summary>
    /// Kind of a horn (a broadcast to a server or a zone). Only the name so far: the player part
    /// gives its values.
    /// </summary>
    public enum HornType
    {
        // The numbers are guessed.
        None = 0,
        DrawPurple = 1,
        // Guessed: the power board's horns to the zone and to the dist (RankComponentSystem).
        PowerZone = 2,
        PowerDist = 3,
    }
}
