namespace ETModel
{
    /// <summary>
    /// Holds the dist's match teams (Data, loaded by Init) and their container.
    /// </summary>
    public class MatchTeamComponent : SingleComponent<MatchTeamComponent>
    {
        public MatchTeam Data;

        public MatchTeamContainer Container => Data.Teams;
    }
}
