namespace ETModel
{
    /// <summary>
    /// The plays' data (GameplayDomain) as a whole: its system reaches the domains kept in other
    /// servers' Redis (a merge reads the source zones' ones).
    /// </summary>
    public class GameplayComponent : SingleComponent<GameplayComponent>
    {
    }
}
